using System;
using System.IO;
using System.Threading.Tasks;
using Container.Services.BackupEngine;
using Container.Services.BackupEngine.BackupDestinations;
using Utils;
using Xunit;

namespace TalraRex.Tests
{
    /// <summary>
    /// Job 11: a Dropbox destination as the add-Dropbox dialog makes it, against the Dropbox.Api
    /// stand-in whose files lie in the folder DROPBOX_STANDIN_DIR.
    /// </summary>
    public class DropboxTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "DropboxTests_" + Guid.NewGuid().ToString("N"));
        private readonly string dropboxFolder;

        public DropboxTests()
        {
            this.dropboxFolder = Path.Combine(this.root, "dropbox");
            Directory.CreateDirectory(this.dropboxFolder);
            Environment.SetEnvironmentVariable("DROPBOX_STANDIN_DIR", this.dropboxFolder);
        }

        public void Dispose()
        {
            Directory.Delete(this.root, true);
        }

        private static DropboxBackupDestination CreateDestination(string accessToken)
        {
            return new DropboxBackupDestination("TalraRex_Storage", 2, BackupDestinationType.Dropbox, string.Empty, accessToken, true);
        }

        [Fact]
        public async Task SyncedZipIsStoredByteForByte()
        {
            string exportDirectory = Path.Combine(this.root, "local", "team_1");
            Directory.CreateDirectory(exportDirectory);
            File.WriteAllText(Path.Combine(exportDirectory, "general.json"), "[{\"text\":\"h\u00e9llo\"}]");
            Archiver.CreateZipFromDirectory(exportDirectory, exportDirectory + ".zip");

            await CreateDestination("token").PerformFileOperationAsync(exportDirectory + ".zip", "team_1.zip", DataSyncFileOperation.Create);

            Assert.Equal(File.ReadAllBytes(exportDirectory + ".zip"),
                File.ReadAllBytes(Path.Combine(this.dropboxFolder, "TalraRex_Storage", "team_1.zip")));
        }

        [Fact]
        public async Task AccessibilityTestPassesAndCleansUp()
        {
            Assert.True(await new AccessibilityTester(this.root).IsDestinationAccessible(CreateDestination("token")));
            Assert.False(Directory.Exists(Path.Combine(this.dropboxFolder, "TalraRex_Storage", "test1")));
        }
    }
}
