/*
 * Computes MD5 digests of byte arrays or files. FormatMD5 turns the hyphenated upper-case hex from
 * BitConverter.ToString into 32 lower-case hex characters.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace GameLauncher.core
{
    /// <summary>
    /// MD5 工具类
    /// </summary>
    public static class MD5Utils
    {
        /// <summary>
        /// 计算字节数组的MD5，返回以"-"连接的十六进制字符串
        /// </summary>
        public static string CreateMD5(byte[] data)
        {
            using (MD5 md5 = MD5.Create())
            {
                // Returns the raw form: 16 bytes become 47 characters, that is 16 upper-case hex
                // pairs joined by 15 hyphens.
                return BitConverter.ToString(md5.ComputeHash(data));
            }
        }

        /// <summary>
        /// md5值去"-"并转为小写
        /// </summary>
        public static string FormatMD5(string md5)
        {
            return md5.Replace("-", "").ToLowerInvariant();
        }

        /// <summary>
        /// 以流的方式计算文件的MD5，返回32位小写十六进制字符串（与md5sum一致）
        /// </summary>
        public static string BuildFileMd5(string filePath)
        {
            // Hashing from the stream avoids loading the whole file into memory.
            using (FileStream stream = File.OpenRead(filePath))
            using (MD5 md5 = MD5.Create())
            {
                return FormatMD5(BitConverter.ToString(md5.ComputeHash(stream)));
            }
        }
    }
}
