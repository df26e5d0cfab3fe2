/*
 * One remote version-list entry: version, package file name and expected MD5 hash.
 */
using Newtonsoft;
using Newtonsoft.Json;

namespace GameLauncher
{
	/// <summary>
	/// 接收由远程versionInfo.json转化过来的实体类对象
	/// </summary>
	public class VersionInfo
	{
		public string version { get; set; }

		public string name { get; set; }

        public string md5 { get; set; }
    }
}
