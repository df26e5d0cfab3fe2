/*
 * Extracts a zip archive into a directory with SharpZipLib and creates folders as needed. It can
 * keep files that already exist, and it reports progress after each entry on a 0 to 10000 scale.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace GameLauncher.core
{
    /// <summary>
    /// 文件读写辅助类
    /// </summary>
    public static class FileIOHelper
    {
        /// <summary>
        /// 把zip包解压到目标目录（同步），按已写出的条目数回报进度，范围0~10000
        /// </summary>
        /// <param name="targetPath">解压目录</param>
        /// <param name="zipFilePath">zip文件</param>
        /// <param name="progress">进度回调</param>
        /// <param name="overWrite">true覆盖已有文件，false保留已有文件</param>
        public static void DecompressToDirectory(string targetPath, string zipFilePath, Action<long> progress, bool overWrite)
        {
            using (ZipFile zipFile = new ZipFile(zipFilePath))
            {
                long done = 0;
                foreach (ZipEntry entry in zipFile)
                {
                    string path = Path.Combine(targetPath, entry.Name);
                    if (entry.IsDirectory)
                    {
                        Directory.CreateDirectory(path);
                    }
                    else if (overWrite || File.Exists(path) == false)
                    {
                        // Parent folders are created here because an archive can hold file entries
                        // without any separate directory entry.
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                        using (Stream input = zipFile.GetInputStream(entry))
                        using (FileStream output = File.Create(path))
                        {
                            input.CopyTo(output);
                        }
                    }
                    // Entries that were skipped or were directories still count, so progress still
                    // ends at 10000.
                    done++;
                    // Multiplying before dividing keeps integer precision; with 2 entries this
                    // reports 5000 and then 10000.
                    progress(done * 10000 / zipFile.Count);
                }
            }
        }
    }
}
