/*
 * Lists the results a download passes to its completion callback.
 */
namespace GameLauncher.core
{
    /// <summary>
    /// 下载结果
    /// </summary>
    public enum EDLResult
    {
        Empty,
        Complete,
        InternalError,
        NetError,
    }
}
