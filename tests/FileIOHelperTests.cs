/*
 * Checks zip extraction against archives built with System.IO.Compression. It covers nested entry
 * paths, the final progress value, and whether overWrite replaces a file already in the target
 * folder.
 */
using System;
using System.IO;
using System.IO.Compression;
using GameLauncher.core;
using Xunit;

namespace GameLauncher.Tests
{
    public class FileIOHelperTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own temp directory, which Dispose deletes.
        /// </summary>
        private readonly string m_dir = Directory.CreateTempSubdirectory().FullName;

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        private string MakeZip()
        {
            string zipPath = Path.Combine(m_dir, "pkg.zip");
            using (ZipArchive zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                // Only the entry name implies the data folder, because the archive has no
                // directory entry, so extraction has to create the folder itself.
                using (StreamWriter writer = new StreamWriter(zip.CreateEntry("data/level1.txt").Open()))
                {
                    writer.Write("level one");
                }
                using (StreamWriter writer = new StreamWriter(zip.CreateEntry("slgGame.exe").Open()))
                {
                    writer.Write("new exe");
                }
            }
            return zipPath;
        }

        [Fact]
        public void ExtractsEveryEntryWithFoldersAndEndsAt10000()
        {
            string target = Path.Combine(m_dir, "runtime");
            long last = -1;
            FileIOHelper.DecompressToDirectory(target, MakeZip(), p => last = p, true);

            Assert.Equal("level one", File.ReadAllText(Path.Combine(target, "data", "level1.txt")));
            Assert.Equal("new exe", File.ReadAllText(Path.Combine(target, "slgGame.exe")));
            // Two entries report 5000 and then 10000.
            Assert.Equal(10000, last);
        }

        [Theory]
        [InlineData(true, "new exe")]
        [InlineData(false, "old exe")]
        public void OverWriteDecidesAboutExistingFiles(bool overWrite, string expected)
        {
            string target = Path.Combine(m_dir, "runtime");
            Directory.CreateDirectory(target);
            // The existing file's content differs from the archive's slgGame.exe entry, so the
            // result shows which one won.
            File.WriteAllText(Path.Combine(target, "slgGame.exe"), "old exe");

            FileIOHelper.DecompressToDirectory(target, MakeZip(), p => { }, overWrite);

            Assert.Equal(expected, File.ReadAllText(Path.Combine(target, "slgGame.exe")));
            // The entry that is not yet in the target is extracted in both cases.
            Assert.Equal("level one", File.ReadAllText(Path.Combine(target, "data", "level1.txt")));
        }
    }
}
