/*
 * Runs the download handler against a local HttpListener that serves a fixed 300000-byte payload.
 * It checks a fresh download, resuming from an existing .tmp with and without Range support, and
 * the failure results. The constructor picks a free port and starts the listener and the Serve
 * loop. Each test calls Download, which blocks until the completion callback fires. Dispose closes
 * the listener, which ends Serve, and deletes the temp directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using GameLauncher.core;
using Xunit;

namespace GameLauncher.Tests
{
    /// <summary>
    /// 在127.0.0.1上用HttpListener提供/pkg.zip（支持Range），测试断点续传下载
    /// </summary>
    public class DLHttpWebBreakPointHandlerTests : IDisposable
    {
        private readonly byte[] m_data = new byte[300000];
        private readonly string m_dir = Directory.CreateTempSubdirectory().FullName;
        private readonly HttpListener m_listener = new HttpListener();
        private readonly string m_root;
        /// <summary>
        /// When false, the server ignores Range and answers 200 with the whole payload.
        /// </summary>
        private bool m_honourRange = true;
        /// <summary>
        /// Holds the Range header of the most recent /pkg.zip request, or null when none was sent;
        /// tests read it to see what the handler asked for.
        /// </summary>
        private string m_lastRange;

        public DLHttpWebBreakPointHandlerTests()
        {
            // Seed 1 gives the same payload on every run.
            new Random(1).NextBytes(m_data);
            m_root = "http://127.0.0.1:" + FreePort() + "/";
            m_listener.Prefixes.Add(m_root);
            m_listener.Start();
            Task.Run(Serve);
        }

        public void Dispose()
        {
            m_listener.Close();
            Directory.Delete(m_dir, true);
        }

        private static int FreePort()
        {
            // Binding to port 0 lets the OS choose an unused port, which is read back and
            // released; nothing listens there until someone binds it again.
            TcpListener tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
            return port;
        }

        private async Task Serve()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await m_listener.GetContextAsync();
                }
                catch (Exception)
                {
                    // GetContextAsync throws once Dispose closes the listener, and this ends the
                    // loop.
                    return;
                }
                HttpListenerResponse response = context.Response;
                if (context.Request.Url.AbsolutePath != "/pkg.zip")
                {
                    response.StatusCode = 404;
                    response.Close();
                    continue;
                }
                m_lastRange = context.Request.Headers["Range"];
                int start = 0;
                if (m_honourRange && m_lastRange != null)
                {
                    // Parses only the open-ended form: bytes=100000- becomes 100000, and the reply
                    // is 206 with Content-Range bytes 100000-299999/300000.
                    start = int.Parse(m_lastRange.Substring("bytes=".Length).TrimEnd('-'));
                    response.StatusCode = 206;
                    response.Headers["Content-Range"] = "bytes " + start + "-" + (m_data.Length - 1) + "/" + m_data.Length;
                }
                response.ContentLength64 = m_data.Length - start;
                response.OutputStream.Write(m_data, start, m_data.Length - start);
                response.Close();
            }
        }

        private EDLResult Download(string url, string savePath, List<float> progress)
        {
            TaskCompletionSource<EDLResult> done = new TaskCompletionSource<EDLResult>();
            // The ID 7 should come back unchanged; a completion with any other ID yields Empty, so
            // the result assertion also checks that the ID is passed through.
            new DLHttpWebBreakPointHandler().DoWork(7, url, savePath,
                (nID, lTotalLen, fProgress, nSpeed) => progress.Add(fProgress),
                (nID, eResult) => done.SetResult(nID == 7 ? eResult : EDLResult.Empty));
            // Bounds the wait so a hung download fails the test instead of blocking the run.
            Assert.True(done.Task.Wait(TimeSpan.FromSeconds(30)));
            return done.Task.Result;
        }

        [Fact]
        public void DownloadsWholeFileAndReportsComplete()
        {
            string savePath = Path.Combine(m_dir, "pkg.zip");
            List<float> progress = new List<float>();

            Assert.Equal(EDLResult.Complete, Download(m_root + "pkg.zip", savePath, progress));

            Assert.Equal(m_data, File.ReadAllBytes(savePath));
            Assert.False(File.Exists(savePath + ".tmp"));
            // No .tmp existed, so the handler sent no Range header.
            Assert.Null(m_lastRange);
            Assert.Equal(1f, progress[progress.Count - 1]);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ResumesTmpFileOrStartsOverOnPlain200(bool honourRange)
        {
            m_honourRange = honourRange;
            string savePath = Path.Combine(m_dir, "pkg.zip");
            byte[] part = new byte[100000];
            Array.Copy(m_data, part, part.Length);
            File.WriteAllBytes(savePath + ".tmp", part);
            List<float> progress = new List<float>();

            Assert.Equal(EDLResult.Complete, Download(m_root + "pkg.zip", savePath, progress));

            // The handler always asks for the remainder; with honourRange false the 200 reply
            // makes it drop the 100000 kept bytes and rewrite the whole file.
            Assert.Equal("bytes=100000-", m_lastRange);
            Assert.Equal(m_data, File.ReadAllBytes(savePath));
            Assert.Equal(1f, progress[progress.Count - 1]);
        }

        [Fact]
        public void FailuresEndInNetOrInternalError()
        {
            string savePath = Path.Combine(m_dir, "pkg.zip");
            List<float> progress = new List<float>();

            // A freshly picked free port has no listener, so the connection is refused.
            Assert.Equal(EDLResult.NetError, Download("http://127.0.0.1:" + FreePort() + "/pkg.zip", savePath, progress));
            Assert.Equal(EDLResult.NetError, Download(m_root + "missing.zip", savePath, progress));
            // InitPaths读不到远程配置时，下载地址为空
            Assert.Equal(EDLResult.InternalError, Download("", savePath, progress));
            Assert.False(File.Exists(savePath));
        }
    }
}
