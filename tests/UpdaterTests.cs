using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using TalraBex.HelperDlls;
using Xunit;

namespace TalraBex.Tests
{
    /// <summary>
    /// The updater against an update server on 127.0.0.1, and the update helper's start.
    /// </summary>
    public class UpdaterTests : IDisposable
    {
        private static readonly string DataFolder = "/usr/share/TalraBex/";
        private static readonly string LocalManifest = DataFolder + "manifest.mfl";
        private const string Entry = "TalraBexUpdate1|1.0.1|readme.txt";

        private readonly HttpListener server = new HttpListener();
        private readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
        private readonly List<string> requests = new List<string>();
        private readonly string url;
        private readonly string savedManifest;

        public UpdaterTests()
        {
            // Port 0 makes the OS choose a free port. The probe is stopped at once so HttpListener
            // can bind that same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();

            // The package's dll is served as the bytes of a real assembly.
            files["/TalraBexUpdate1/TalraBexUpdate1.dll"] = File.ReadAllBytes(typeof(ProcLib.proc).Assembly.Location);
            // This two-byte body is what the download test reads back and counts in its progress
            // reports.
            files["/TalraBexUpdate1/readme.txt"] = new byte[] { 0x6f, 0x6b };
            server.Prefixes.Add(url);
            server.Start();
            new Thread(Serve) { IsBackground = true }.Start();

            // The updater's private static URL is pointed at the local server by reflection.
            typeof(MeUpdater).GetField("URL", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, url);
            // Any existing manifest is kept and removed, so every test starts with none. Dispose
            // puts it back.
            savedManifest = File.Exists(LocalManifest) ? File.ReadAllText(LocalManifest) : null;
            if (savedManifest != null) File.Delete(LocalManifest);
        }

        public void Dispose()
        {
            server.Close();
            if (savedManifest != null) File.WriteAllText(LocalManifest, savedManifest);
            else if (File.Exists(LocalManifest)) File.Delete(LocalManifest);
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = server.GetContext();
                    string path = context.Request.Url.AbsolutePath;
                    // Every request is recorded in arrival order, because the tests compare the
                    // whole sequence.
                    lock (requests) requests.Add(path);
                    byte[] body;
                    if (files.TryGetValue(path, out body))
                    {
                        context.Response.ContentLength64 = body.Length;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                    }
                    else
                        context.Response.StatusCode = 404;
                    // Any path not in files gets a 404, which is how a failed download is
                    // simulated.
                    context.Response.Close();
                }
            }
            catch (HttpListenerException) { }
            catch (ObjectDisposedException) { }
        }

        private void Manifest(string text)
        {
            files["/manifest.mfl"] = System.Text.Encoding.ASCII.GetBytes(text);
        }

        [Fact]
        public void ANewPackageRunsOnceAndLandsInTheLocalManifest()
        {
            // The server sends CRLF, but the local copy is expected with Environment.NewLine, so
            // the entry is written out again, not copied byte for byte.
            Manifest(Entry + "\r\n");

            new MeUpdater().Run();
            Assert.Equal(Entry + Environment.NewLine, File.ReadAllText(LocalManifest));
            Assert.Equal(new[] { "/manifest.mfl", "/TalraBexUpdate1/TalraBexUpdate1.dll", "/TalraBexUpdate1/readme.txt" }, requests);

            requests.Clear();
            // Once recorded, the package is not fetched again; only the manifest is read.
            new MeUpdater().Run();
            Assert.Equal(new[] { "/manifest.mfl" }, requests);
            Assert.Equal(Entry + Environment.NewLine, File.ReadAllText(LocalManifest));
        }

        [Fact]
        public void AnEntryThatCantBeDownloadedIsNotRecordedAndStopsTheRun()
        {
            // Missing1 comes first and its dll 404s, so the valid entry after it is never fetched.
            // The manifest file is still created, but left empty.
            Manifest("Missing1|1.0.0|notes.txt\n" + Entry + "\n");

            new MeUpdater().Run();

            Assert.Equal("", File.ReadAllText(LocalManifest));
            Assert.Equal(new[] { "/manifest.mfl", "/Missing1/Missing1.dll" }, requests);
        }

        [Fact]
        public void DownloadWritesTheFileAndReportsItsBytes()
        {
            List<int> reported = new List<int>();
            WebIO.BytesDownloadedEventHandler report = e => reported.Add(e.downloaded);
            WebIO.webdata.bytesDownloaded += report;
            string folder = Path.GetTempPath();
            try
            {
                Assert.True(WebIO.webdata.downloadFromWeb(url + "TalraBexUpdate1/", "readme.txt", folder));
            }
            finally
            {
                WebIO.webdata.bytesDownloaded -= report;
            }

            Assert.Equal("ok", File.ReadAllText(folder + "readme.txt"));
            Assert.Equal(new[] { 0, 2, 2 }, reported);
        }

        [Fact]
        public void ReadingWhereNothingListensGivesNothingAndAnError()
        {
            // After this, nothing listens on the port.
            server.Close();
            WebIO.webdata.ErrorMessage = "";

            Assert.Equal("", WebIO.webdata.readFromWeb(url, "manifest.mfl"));
            Assert.NotEqual("", WebIO.webdata.ErrorMessage);
        }

        [Fact]
        public void StartingAProgramToWaitForReturnsAfterItEnds()
        {
            string done = Path.GetTempPath() + "talrabex-waited-" + Guid.NewGuid().ToString("N");

            // The sleep means the file exists only if the call waited for the shell to end.
            Assert.True(MeUtils.ExecApp("/bin/sh", "-c \"sleep 1; touch " + done + "\"", false, true));

            Assert.True(File.Exists(done));
            File.Delete(done);
        }

        [Fact]
        public void TheHelperRunsOnlyWithAnUpdateWaiting()
        {
            Directory.CreateDirectory(DataFolder);
            string waiting = DataFolder + "@_talrabex-test.txt";
            Assert.False(new MeHelper().Run());

            File.WriteAllText(waiting, "new");
            try
            {
                Assert.True(new MeHelper().Run());
            }
            finally
            {
                File.Delete(waiting);
            }
        }
    }
}
