using System;
using System.Collections.Generic;
using System.IO;
using Container;
using Container.Models;
using Container.Presenters;
using Container.Services.BackupEngine.BackupDestinations;
using Container.Services.Config;
using Container.Services.FirstRunner;
using Container.Views.Interfaces;
using TalraRex.Config;
using Xunit;

namespace TalraRex.Tests
{
    /// <summary>
    /// Jobs 2, 3 and 5: settings kept and converted, first run, friendly backup errors.
    /// The settings file goes to XDG_CONFIG_HOME (Mono's application data folder), which each test
    /// points at a folder of its own.
    /// </summary>
    public class StartupTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so each test gets a fresh folder.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "StartupTests_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Kept so Dispose can restore the process-wide variable for the tests that follow.
        /// </summary>
        private readonly string oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public StartupTests()
        {
            Directory.CreateDirectory(this.root);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(this.root, "config"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", this.oldConfigHome);
            // The recursive delete also removes the settings file written under root/config.
            Directory.Delete(this.root, true);
        }

        [Fact]
        public void EveryChangeIsSavedAndReadBackAtTheNextStart()
        {
            // Each setter below is expected to save at once; third reads these values back from
            // disk.
            var first = (TalraRexConfigProps)ConfigCreator.CreateConfigProps(typeof(TalraRexConfigProps));
            first.BackupDestinations = new System.Collections.ObjectModel.ObservableCollection<IBackupDestination>();
            first.BackupPeriod = TimeSpan.FromDays(7);
            first.AccessToken = "token";

            // A loaded config was made without its constructor: adding must still save.
            var second = (TalraRexConfigProps)ConfigCreator.CreateConfigProps(typeof(TalraRexConfigProps));
            // Each Add must raise BackupDestinationsChanged once, two in all.
            int changes = 0;
            second.BackupDestinationsChanged += () => changes++;
            second.BackupDestinations.Add(new LocalBackupDestination(0, Path.Combine(this.root, "b"), "b", true));
            second.BackupDestinations.Add(new DropboxBackupDestination("d", 1, BackupDestinationType.Dropbox, "d", "t", true));

            // A fresh read must show both first's values and second's destinations.
            var third = (TalraRexConfigProps)ConfigCreator.CreateConfigProps(typeof(TalraRexConfigProps));
            Assert.Equal(2, changes);
            Assert.Equal(TimeSpan.FromDays(7), third.BackupPeriod);
            Assert.Equal("token", third.AccessToken);
            Assert.Equal(Path.Combine(this.root, "b"), ((LocalBackupDestination)third.BackupDestinations[0]).FullPath);
            Assert.Equal("t", ((DropboxBackupDestination)third.BackupDestinations[1]).AccessToken);

            // Unticking Enabled in the destination list is saved too.
            third.BackupDestinations[0].Enabled = false;
            // Read anew, so the saved file must already hold the unticked Enabled.
            Assert.False(ConfigCreator.CreateConfigProps(typeof(TalraRexConfigProps)).BackupDestinations[0].Enabled);
        }

        [Fact]
        public void OldUserConfigIsConvertedOnce()
        {
            // The old user.config is put in root while the working directory becomes root/bin.
            string currentDirectory = Environment.CurrentDirectory;
            Directory.CreateDirectory(Path.Combine(this.root, "bin"));
            File.WriteAllText(Path.Combine(this.root, "user.config"),
                "<configuration><BackupDestination>/old</BackupDestination><BackupPeriod>3.00:00:00</BackupPeriod>" +
                "<InstallId>a1b</InstallId><AccessToken>old-token</AccessToken></configuration>");
            var config = new TalraRexConfigProps();
            try
            {
                Environment.CurrentDirectory = Path.Combine(this.root, "bin");
                new TalraRexConfigConverter().ConvertIfNecessary(config, new TalraRexTexts());
                config.BackupPeriod = TimeSpan.FromDays(1);
                // The second call must leave the changed period alone, so it ends at 1 day, not
                // the converted 3 days.
                new TalraRexConfigConverter().ConvertIfNecessary(config, new TalraRexTexts());
            }
            finally
            {
                // CurrentDirectory is process-wide, so it is restored even if conversion throws.
                Environment.CurrentDirectory = currentDirectory;
            }

            Assert.Equal(TimeSpan.FromDays(1), config.BackupPeriod);
            Assert.Equal("a1b", config.InstallId);
            Assert.Equal("old-token", config.AccessToken);
            Assert.Equal("/old", ((LocalBackupDestination)Assert.Single(config.BackupDestinations)).FullPath);
        }

        [Fact]
        public void FirstRunGivesDefaultsAnInstallIdAndALocalDestination()
        {
            var sysInfo = new SystemInfo() { Config = new TalraRexConfigProps(), StaticData = new TalraRexStaticData(new TalraRexTexts()) };

            // Defaults are set before the first run, the same order as at startup.
            new ConfigPropsDefaulter().SetDefaults(sysInfo.Config, sysInfo.StaticData);
            new FirstRunner(sysInfo.Config, sysInfo.StaticData).Run().Wait();

            // The settings tab shows only its five periods; any other default throws there.
            var view = new SettingsViewProbe();
            new SettingsPresenter(new SettingsModel(sysInfo), view, null, null);
            Assert.Contains(view.CurrentBackupPeriod, view.BackupPeriods);
            // The InstallId must be one GuidEncoder can carry in a generated key and give back
            // unchanged.
            Assert.Equal(sysInfo.Config.InstallId, new GuidEncoder(GuidEncoder.Generate(
                GuidEncoder.GuidEncoderVersion.Zero, sysInfo.Config.InstallId, LicenseController.LicenseType.Trial, 12, 5, "1.2.3")).InstallID);
            Assert.Equal(sysInfo.StaticData.Texts.DefaultLocalBackupName, Assert.Single(sysInfo.Config.BackupDestinations).Name);
            Assert.True(sysInfo.Config.FirstRunInitPerformed);
        }

        [Fact]
        public void BackupErrorsGetFriendlyMessagesOnlyWhenKnown()
        {
            var translator = new BackupExceptionTranslator(new CustomBackupExceptionDetector());
            string message;

            // 0x80070070 is above int.MaxValue, so it needs an unchecked cast; the IOException is
            // wrapped in an AggregateException to check that the translator looks inside it.
            Assert.True(translator.TryTranslate(new AggregateException(new IOException("full", unchecked((int)0x80070070))), out message));
            Assert.Contains("disk is full", message);
            // Unknown errors give false, so the caller keeps its own text.
            Assert.False(translator.TryTranslate(new InvalidOperationException("No configured backup destinations."), out message));
        }

        /// <summary>
        /// Records what the presenter passes to Setup; its events are never raised.
        /// </summary>
        private class SettingsViewProbe : ISettingsView
        {
            public List<string> BackupPeriods;
            public string CurrentBackupPeriod;

            public event Action ShowBackupDestinationsRequested;
            public event Action<string> BackupPeriodChanged;

            public void Setup(List<string> backupPeriods, string currentBackupPeriod, string customSettingsGroupBoxName, ICustomSettingsView control)
            {
                this.BackupPeriods = backupPeriods;
                this.CurrentBackupPeriod = currentBackupPeriod;
            }
        }
    }
}
