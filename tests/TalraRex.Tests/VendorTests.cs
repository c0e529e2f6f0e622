using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Container;
using Container.HelpControl.Feedback;
using Container.Services.Config;
using Xunit;

namespace TalraRex.Tests
{
    /// <summary>
    /// Jobs 13, 14 and 15 against the vendor stand-in (stubs/vendor_standin.py), started on this
    /// machine for each test; LogUploader.UploadUrl points the log upload and the messages at it.
    /// </summary>
    public class VendorTests : IDisposable
    {
        /// <summary>
        /// One port for the whole class; each test starts its own server on it.
        /// </summary>
        private static readonly int Port = StandIns.FreePort();

        private readonly string root = Path.Combine(Path.GetTempPath(), "VendorTests_" + Guid.NewGuid().ToString("N"));
        private readonly string versions;
        private readonly string store;
        private readonly string deployUrl = "http://127.0.0.1:" + Port + "/deploy/talrarex";
        private Process server;

        public VendorTests()
        {
            // Static, so every later test in the process uses this address too.
            LogUploader.UploadUrl = "http://127.0.0.1:" + Port + "/xmlrpc.php";
            this.versions = Path.Combine(this.root, "versions");
            this.store = Path.Combine(this.root, "store");
            Directory.CreateDirectory(this.versions);
        }

        public void Dispose()
        {
            if (this.server != null)
            {
                // The server is stopped before its store folder is deleted.
                StandIns.Stop(this.server);
            }
            Directory.Delete(this.root, true);
        }

        [Fact]
        public async Task VersionCheckSaysNoneForOlderVersionsThenFindsHigherOneAndUploadsLog()
        {
            Version own = Assembly.GetEntryAssembly().GetName().Version;
            Directory.CreateDirectory(Path.Combine(this.versions, new Version(Math.Max(own.Major - 1, 0), 0, 0, 0).ToString()));
            // One major version above ours: 2.x gives 3.0.0.0.
            string higher = new Version(own.Major + 1, 0, 0, 0).ToString();
            this.StartServer();
            var checker = new NewVersionChecker(this.deployUrl, DateTime.Now, TimeSpan.FromDays(1), 5, NewSystemInfo("a1b"))
            {
                LicenseRequestor = () => LicenseController.LicenseType.Trial,
                BackupDirectorySizeMbsRequestorAsync = () => Task.FromResult(1),
            };

            // Only the lower folder exists yet, so no new version is reported.
            Assert.False((await checker.CheckForNewVersionAsync()).NewVersionAvailable);
            Directory.CreateDirectory(Path.Combine(this.versions, higher));
            VersionCheckInfo found = await checker.CheckForNewVersionAsync();

            Assert.True(found.NewVersionAvailable);
            Assert.Equal(higher, found.NewVersionName);
            // The log upload must arrive as a zip whose name holds the install id.
            Assert.Contains(Directory.GetFiles(Path.Combine(this.store, "uploads")), f => f.EndsWith(".zip") && f.Contains("a1b"));
        }

        [Fact]
        public async Task UpdaterFetchesTheVersionsFilesAndOpensTheInstaller()
        {
            Directory.CreateDirectory(Path.Combine(this.versions, "9.1.0.0"));
            File.WriteAllText(Path.Combine(this.versions, "9.1.0.0", "TalraRexSetup.exe"), "installer");
            string browserLog = Path.Combine(this.root, "browser.log");
            StandIns.UseBrowser(browserLog);
            this.StartServer();
            // A fresh id gives a fresh temp folder for the download.
            string appId = Guid.NewGuid().ToString();

            await Utils.Updater.Updater.Instance.Update(appId, this.deployUrl, "9.1.0.0");

            string installer = Path.Combine(Path.GetTempPath(), appId + "_9.1.0.0", "TalraRexSetup.exe");
            Assert.Equal("installer", File.ReadAllText(installer));
            for (int i = 0; i < 100 && !File.Exists(browserLog); i++)
            {
                Thread.Sleep(100);
            }
            Assert.Contains(installer, File.ReadAllText(browserLog));
            // The download folder is outside root, so Dispose would leave it behind.
            Directory.Delete(Path.GetDirectoryName(installer), true);
        }

        [Fact]
        public async Task FeedbackAndSupportTicketArriveWithTextAndInstallId()
        {
            this.StartServer();

            // The returned numbers name the stored post files read below.
            int feedback = await new MessageSender().SendFeedback("TalraRex", "Works well", "c2d");
            int ticket = await new MessageSender().SendSupportTicket("TalraRex", "Backup stops", "It stops at night", "Ann", "ann@example.org", "c2d");

            string feedbackPost = File.ReadAllText(Path.Combine(this.store, "posts", feedback + ".json"));
            string ticketPost = File.ReadAllText(Path.Combine(this.store, "posts", ticket + ".json"));
            Assert.True(feedbackPost.Contains("Works well") && feedbackPost.Contains("c2d"));
            Assert.True(new[] { "Backup stops", "It stops at night", "Ann", "ann@example.org", "c2d" }.All(ticketPost.Contains));
        }

        private void StartServer()
        {
            string listening;
            // The script takes the port, the versions folder and the store folder, in that order.
            this.server = StandIns.StartServer("vendor_standin.py", out listening, Port.ToString(), this.versions, this.store);
        }

        private static SystemInfo NewSystemInfo(string installId)
        {
            return new SystemInfo { Config = new ConfigProps { InstallId = installId } };
        }
    }
}
