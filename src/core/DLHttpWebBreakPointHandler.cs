/*
 * Downloads a URL to a file on a background thread and resumes from an existing .tmp file when the
 * server supports Range. DoWork starts the thread and returns at once. Download runs on that
 * thread: it requests only the bytes after the .tmp length, then appends or rewrites the .tmp
 * depending on the reply. It reports progress per chunk, renames the .tmp to savePath, and maps
 * exceptions to an EDLResult for the complete callback.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;

namespace GameLauncher.core
{
    /// <summary>
    /// 基于HttpWebRequest的断点续传下载
    /// </summary>
    public class DLHttpWebBreakPointHandler
    {
        /// <summary>
        /// 在后台线程中下载url到savePath，立即返回
        /// </summary>
        /// <param name="nID">下载编号，原样传给回调</param>
        /// <param name="url">远程文件地址</param>
        /// <param name="savePath">保存路径，下载中的数据先写入savePath.tmp</param>
        /// <param name="progress">进度回调（编号，总长度，完成比例0~1，每秒字节数）</param>
        /// <param name="complete">完成回调（编号，下载结果）</param>
        public void DoWork(int nID, string url, string savePath, Action<int, long, float, int> progress, Action<int, EDLResult> complete)
        {
            // Both callbacks run on this new thread, not on the caller's thread.
            Thread thread = new Thread(() => complete(nID, Download(nID, url, savePath, progress)));
            // A background thread does not keep the process alive if it is still downloading at
            // exit.
            thread.IsBackground = true;
            thread.Start();
        }

        private EDLResult Download(int nID, string url, string savePath, Action<int, long, float, int> progress)
        {
            string tmpPath = savePath + ".tmp";
            try
            {
                // 已下载的部分，只请求剩下的字节
                long startPos = File.Exists(tmpPath) ? new FileInfo(tmpPath).Length : 0;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                if (startPos > 0)
                {
                    // Sends an open-ended range; for a 100000-byte .tmp the header is
                    // bytes=100000-.
                    request.AddRange(startPos);
                }
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    // 服务器不支持Range时返回完整文件，从头写
                    if (response.StatusCode != HttpStatusCode.PartialContent)
                    {
                        startPos = 0;
                    }
                    // On a 206 resume the total is the kept bytes plus this body, e.g. 100000 +
                    // 200000 = 300000; on a plain 200 reply it is just the body length.
                    long totalLen = startPos + response.ContentLength;
                    long doneLen = startPos;
                    Stopwatch watch = Stopwatch.StartNew();
                    // The FileMode below follows startPos: Append keeps the earlier bytes after a
                    // 206, and Create truncates the .tmp when the server restarted from zero.
                    using (Stream input = response.GetResponseStream())
                    using (FileStream output = new FileStream(tmpPath, startPos > 0 ? FileMode.Append : FileMode.Create, FileAccess.Write))
                    {
                        byte[] buffer = new byte[64 * 1024];
                        int read;
                        while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            output.Write(buffer, 0, read);
                            doneLen += read;
                            // Speed counts only bytes received in this session, per second, and
                            // Math.Max stops a division by zero in the first millisecond; e.g.
                            // 200000 bytes after 400 ms gives 500000.
                            int nSpeed = (int)((doneLen - startPos) * 1000 / Math.Max(1, watch.ElapsedMilliseconds));
                            progress(nID, totalLen, (float)doneLen / totalLen, nSpeed);
                        }
                    }
                }
                // This is reached only after the stream ends, so savePath appears only for a
                // finished download; an exception before it leaves the .tmp in place for the next
                // resume.
                File.Move(tmpPath, savePath);
                return EDLResult.Complete;
            }
            catch (WebException)
            {
                // Refused connections and HTTP error statuses such as 404 both surface here as
                // WebException from GetResponse.
                return EDLResult.NetError;
            }
            catch (Exception)
            {
                return EDLResult.InternalError;
            }
        }
    }
}
