/*
 * Checks a file's MD5 against a known md5sum value and checks that a one-letter change alters it.
 * It also checks that CreateMD5 followed by FormatMD5 gives the same value.
 */
using System.IO;
using System.Text;
using GameLauncher.core;
using Xunit;

namespace GameLauncher.Tests
{
    public class MD5UtilsTests
    {
        // printf 'hello\n' | md5sum
        private const string HelloMd5 = "b1946ac92492d2347c6235b4d2611184";

        [Fact]
        public void FileMd5MatchesMd5sumAndSignFormat()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "hello\n");
            Assert.Equal(HelloMd5, MD5Utils.BuildFileMd5(path));

            File.WriteAllText(path, "hellp\n");
            Assert.NotEqual(HelloMd5, MD5Utils.BuildFileMd5(path));
            File.Delete(path);

            // The same bytes hashed through the array path must match the file path's result.
            Assert.Equal(HelloMd5, MD5Utils.FormatMD5(MD5Utils.CreateMD5(Encoding.ASCII.GetBytes("hello\n"))));
        }
    }
}
