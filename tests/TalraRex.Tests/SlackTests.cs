namespace TalraRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;
    using Container.Services.BackupEngine.BackupDestinations;
    using Container.StatusControl;
    using Newtonsoft.Json.Linq;
    using TalraRex.Config;
    using Xunit;

    /// <summary>
    /// Job 7: the Slack backup through SlackBackupEngine against the Slack stand-in server
    /// (stubs/slack_standin.py with stubs/slack_workspace.json) and the stand-in browser
    /// (stubs/browser/xdg-open, first on PATH).
    /// </summary>
    public class SlackTests : IDisposable
    {
        private readonly string workDirectory;

        private readonly string browserLog;

        private readonly Process standIn;

        private readonly JObject workspace;

        public SlackTests()
        {
            string dataFile = Path.Combine(StandIns.Stubs, "slack_workspace.json");
            this.workspace = JObject.Parse(File.ReadAllText(dataFile));

            this.workDirectory = Path.Combine(Path.GetTempPath(), "slacktests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(this.workDirectory);
            this.browserLog = Path.Combine(this.workDirectory, "browser.log");

            string listening;
            this.standIn = StandIns.StartServer("slack_standin.py", out listening, dataFile, "0");
            // "listening on http://localhost:PORT"
            Environment.SetEnvironmentVariable("SLACK_URL", listening.Split(' ').Last());
            StandIns.UseBrowser(this.browserLog);
        }

        public void Dispose()
        {
            StandIns.Stop(this.standIn);
            Directory.Delete(this.workDirectory, true);
        }

        [Fact]
        public async Task BackupSignsInThroughBrowserZipsWorkspaceAndSyncsZipToSecondDestination()
        {
            TalraRexConfigProps config = await this.RunBackupAsync(string.Empty);

            Assert.Single(StandIns.Opened(this.browserLog));
            Assert.StartsWith("xoxp-", config.AccessToken);

            string zip = Assert.Single(Directory.GetFileSystemEntries(Path.Combine(this.workDirectory, "first")));
            Assert.StartsWith("Acme_", Path.GetFileName(zip));
            Assert.EndsWith(".zip", zip);
            string synced = Assert.Single(Directory.GetFiles(Path.Combine(this.workDirectory, "second")));
            Assert.Equal(Path.GetFileName(zip).ToLower(), Path.GetFileName(synced));
            Assert.Equal(File.ReadAllBytes(zip), File.ReadAllBytes(synced));

            this.AssertZipHoldsWorkspace(zip);
        }

        [Fact]
        public async Task BackupReusesSavedTokenWithoutSignIn()
        {
            TalraRexConfigProps config = await this.RunBackupAsync("xoxp-standin-saved");

            Assert.Empty(StandIns.Opened(this.browserLog));
            Assert.Equal("xoxp-standin-saved", config.AccessToken);
            Assert.Single(Directory.GetFiles(Path.Combine(this.workDirectory, "first"), "Acme_*.zip"));
        }

        [Fact]
        public async Task SavedTokenMissingScopeLeadsToOneNewSignInAndCompleteBackup()
        {
            TalraRexConfigProps config = await this.RunBackupAsync("xoxp-standin-no-im-history");

            Assert.Single(StandIns.Opened(this.browserLog));
            Assert.StartsWith("xoxp-", config.AccessToken);
            Assert.NotEqual("xoxp-standin-no-im-history", config.AccessToken);
            this.AssertZipHoldsWorkspace(Assert.Single(Directory.GetFiles(Path.Combine(this.workDirectory, "first"), "*.zip")));
        }

        [Fact]
        public async Task SignInNeverFinishedInTheBrowserEndsTheRunWithTheCredentialsMessage()
        {
            // The stand-in browser only notes an address elsewhere, as a user who closes the page.
            Environment.SetEnvironmentVariable("SLACK_URL", "http://slack.invalid");
            var config = new TalraRexConfigProps { BackupPeriod = TimeSpan.FromDays(1) };
            config.BackupDestinations = new ObservableCollection<IBackupDestination> { new LocalBackupDestination(1, Path.Combine(this.workDirectory, "first"), "first", true) };
            var engine = new SlackBackupEngine(new CustomBackupExceptionDetector(), config, Path.Combine(this.workDirectory, "temp"));
            // The engine's two-minute wait, shortened.
            typeof(SlackBackupEngine).GetField("criticalWaitTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(engine, TimeSpan.FromSeconds(2));
            var status = new StatusModel(engine, config);
            engine.SetStatusModel(status);

            Task run = engine.RunBackupAsync();

            Assert.Same(run, await Task.WhenAny(run, Task.Delay(TimeSpan.FromSeconds(30))));
            Assert.Single(StandIns.Opened(this.browserLog));
            Assert.Equal("Error: Please input your credentials on opened web page.", status.SystemStatus.Text);
            Assert.Empty(Directory.GetFiles(Path.Combine(this.workDirectory, "first")));
        }

        [Fact]
        public async Task BackupWithOnlyADropboxDestinationEndsWithTheZipInDropbox()
        {
            string dropboxFolder = Path.Combine(this.workDirectory, "dropbox");
            Environment.SetEnvironmentVariable("DROPBOX_STANDIN_DIR", dropboxFolder);

            await this.RunBackupAsync("xoxp-standin-saved", new DropboxBackupDestination("TalraRex_Storage", 1, BackupDestinationType.Dropbox, "Dropbox", "token", true));

            this.AssertZipHoldsWorkspace(Assert.Single(Directory.GetFiles(Path.Combine(dropboxFolder, "TalraRex_Storage"), "acme_*.zip")));
            Assert.False(Directory.Exists(Path.Combine(this.workDirectory, "temp")), "the temporary local folder is removed");
        }

        /// <summary>
        /// One backup run with the given destinations, by default two local ones, "first" and
        /// "second", in the work folder.
        /// </summary>
        private async Task<TalraRexConfigProps> RunBackupAsync(string savedToken, params IBackupDestination[] destinations)
        {
            var config = new TalraRexConfigProps();
            config.AccessToken = savedToken;
            config.BackupPeriod = TimeSpan.FromDays(1);
            config.BackupDestinations = new ObservableCollection<IBackupDestination>(destinations.Length > 0 ? destinations : new IBackupDestination[]
            {
                new LocalBackupDestination(1, Path.Combine(this.workDirectory, "first"), "first", true),
                new LocalBackupDestination(2, Path.Combine(this.workDirectory, "second"), "second", true),
            });

            var engine = new SlackBackupEngine(null, config, Path.Combine(this.workDirectory, "temp"));
            engine.SetStatusModel(new StatusModel(engine, config));
            await engine.RunBackupAsync();

            return config;
        }

        /// <summary>
        /// The zip holds users.json, channels.json and, for every channel, private channel and
        /// direct-message conversation of the workspace, one file per local day of its messages,
        /// oldest first, with Slack's time stamps.
        /// </summary>
        private void AssertZipHoldsWorkspace(string zip)
        {
            var expected = new Dictionary<string, List<string>>();
            Action<string, JToken> addMessages = (folder, channel) =>
            {
                foreach (var message in channel["messages"].OrderBy(m => decimal.Parse((string)m["ts"], System.Globalization.CultureInfo.InvariantCulture)))
                {
                    DateTime day = DateTimeOffset.FromUnixTimeSeconds(long.Parse(((string)message["ts"]).Split('.')[0])).LocalDateTime;
                    string file = folder + "/" + day.ToString("yyyy-MM-dd") + ".json";
                    if (!expected.ContainsKey(file))
                    {
                        expected[file] = new List<string>();
                    }

                    expected[file].Add((string)message["ts"] + " " + (string)message["text"]);
                }
            };
            foreach (var channel in this.workspace["channels"])
            {
                addMessages((string)channel["name"], channel);
            }

            foreach (var group in this.workspace["groups"])
            {
                addMessages("_privatechannels/" + (string)group["name"], group);
            }

            foreach (var im in this.workspace["ims"])
            {
                string name = (string)this.workspace["users"].First(u => (string)u["id"] == (string)im["user"])["name"];
                addMessages("_conversations/" + name + " " + (string)im["user"], im);
            }

            using (ZipArchive archive = ZipFile.OpenRead(zip))
            {
                Dictionary<string, string> entries = archive.Entries.ToDictionary(
                    e => e.FullName.Replace('\\', '/'),
                    e => new StreamReader(e.Open()).ReadToEnd());

                Assert.Equal(
                    expected.Keys.Concat(new[] { "users.json", "channels.json", "_privatechannels/channels.json", "_conversations/conversations.json" }).OrderBy(n => n),
                    entries.Keys.OrderBy(n => n));
                foreach (var file in expected)
                {
                    Assert.Equal(file.Value, JArray.Parse(entries[file.Key]).Select(m => (string)m["ts"] + " " + (string)m["text"]));
                }

                Assert.Equal(
                    this.workspace["users"].Select(u => (string)u["name"]),
                    JArray.Parse(entries["users.json"]).Select(u => (string)u["name"]));
            }
        }
    }
}
