using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Container;
using Container.Models;
using Container.Presenters;
using Container.Services.BackupEngine;
using Container.Services.BackupEngine.BackupDestinations;
using Container.Services.Config;
using Container.StatusControl;
using Container.Views;
using TalraRex.Config;
using Xunit;

namespace TalraRex.Tests
{
    /// <summary>
    /// Status tab with the backup schedule, and the settings tab (forms: run under xvfb-run on Mono).
    /// </summary>
    public class TabsTests : IDisposable
    {
        /// <summary>
        /// A fresh instance per test gives each test its own folder.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "TabsTests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Writes one 100-byte file per run into the reference folder, or throws the given exception.
        /// </summary>
        private class OneFileEngine : BackupEngine
        {
            /// <summary>
            /// Null makes every run succeed.
            /// </summary>
            private readonly Exception failure;

            public OneFileEngine(IConfigProps config, string temporaryDirectory, Exception failure)
                : base(new CustomBackupExceptionDetector(), config, temporaryDirectory)
            {
                this.failure = failure;
            }

            protected override Task<List<LocalDataSyncCommand>> MakeBackupAsync()
            {
                if (this.failure != null)
                {
                    // Thrown before any file is written, so a failed run adds no bytes.
                    throw this.failure;
                }
                // Exactly 100 bytes per run: one run gives 100 on the last run, two give a total
                // of 200.
                File.WriteAllBytes(Path.Combine(this.ReferenceLocalBackupDestination.FullPath, Guid.NewGuid() + ".json"), new byte[100]);
                return Task.FromResult(new List<LocalDataSyncCommand>());
            }
        }

        private TalraRexConfigProps NewConfig()
        {
            // Three days shows as "3 days" in the settings tab.
            return new TalraRexConfigProps
            {
                BackupPeriod = TimeSpan.FromDays(3),
                BackupDestinations = new ObservableCollection<IBackupDestination> { new LocalBackupDestination(1, Path.Combine(this.dir, "local"), "Local", true) },
            };
        }

        public void Dispose()
        {
            // Some tests never create the folder.
            if (Directory.Exists(this.dir))
            {
                Directory.Delete(this.dir, true);
            }
        }

        [Fact]
        public async Task SuccessfulRunsKeepScheduleAndSizesInConfig()
        {
            var config = this.NewConfig();
            var engine = new OneFileEngine(config, Path.Combine(this.dir, "tmp"), null);
            var model = new StatusModel(engine, config);
            // Engine and model refer to each other, so this must come before any run.
            engine.SetStatusModel(model);
            // A new config has no NextBackupAt, and the model puts the first backup in the past.
            Assert.True(model.NextBackupAt < DateTime.Now, "a new user's first backup is due at once");

            await engine.RunBackupAsync();
            await engine.RunBackupAsync();

            // Next run is the last run plus the period, e.g. Monday 10:00 gives Thursday 10:00.
            Assert.Equal(config.LastBackupAt.Value + TimeSpan.FromDays(3), config.NextBackupAt.Value);
            Assert.Equal(100L, config.BackedBytesOnTheLastRun);
            Assert.Equal(200L, config.TotalBytesCompleted);
            Assert.Equal(SystemStatusText.SystemStatus.Running, model.SystemStatus.Status);
        }

        [Fact]
        public async Task FailedRunIsRetriedAMinuteLaterWithFriendlyMessage()
        {
            var config = this.NewConfig();
            var engine = new OneFileEngine(config, Path.Combine(this.dir, "tmp"), new NoBrowserInputException("no input"));
            var model = new StatusModel(engine, config);
            engine.SetStatusModel(model);

            // Taken before the run, so the retry must land between before+1 min and now+1 min.
            DateTime before = DateTime.Now;
            await engine.RunBackupAsync();

            Assert.InRange(config.NextBackupAt.Value, before.AddMinutes(1), DateTime.Now.AddMinutes(1));
            // A failed run does not count as a last backup.
            Assert.Null(config.LastBackupAt);
            Assert.Equal("Error: Please input your credentials on opened web page.", model.SystemStatus.Text);
        }

        [Fact]
        public async Task StatusStaysStoppedWhenABackupEndsAfterTheLicenceStoppedBackups()
        {
            var config = this.NewConfig();
            var engine = new OneFileEngine(config, Path.Combine(this.dir, "tmp"), null);
            var model = new StatusModel(engine, config);
            engine.SetStatusModel(model);
            // The stop arrives mid-run; afterwards the status must stay Stopped while the bytes
            // are still counted.
            engine.BackupStarted += (o, e) => engine.StopBackupOperationsDueInvalidLicense("Backup is not performed");

            await engine.RunBackupAsync();

            Assert.Equal("Stopped: Backup is not performed", model.SystemStatus.Text);
            Assert.Equal(100L, config.BackedBytesOnTheLastRun);
        }

        [Fact]
        public async Task ScheduledBackupsRunAgainOnceTheLicenceAllowsThemAfterAStop()
        {
            var config = this.NewConfig();
            // Due a day away, so nothing runs before the first stop.
            config.NextBackupAt = DateTime.Now.AddDays(1);
            var engine = new OneFileEngine(config, Path.Combine(this.dir, "tmp"), null);
            engine.SetStatusModel(new StatusModel(engine, config));
            // This task ends only once backups are stopped.
            Task allowed = engine.StartBackupOperationsAsync();
            engine.StopBackupOperationsDueInvalidLicense("Backup is not performed");
            await allowed;

            // Due in one second; the loop waits at most 100 × 100 ms = 10 s for it.
            config.NextBackupAt = DateTime.Now.AddSeconds(1);
            Task allowedAgain = engine.StartBackupOperationsAsync();
            for (int i = 0; i < 100 && config.LastBackupAt == null; i++)
            {
                await Task.Delay(100);
            }

            // Without this stop, allowedAgain would never finish.
            engine.StopBackupOperationsDueInvalidLicense("Backup is not performed");
            await allowedAgain;
            Assert.NotNull(config.LastBackupAt);
        }

        [Fact]
        public async Task LocalDestinationCopiesAFileThatAnotherProgramHasOpen()
        {
            Directory.CreateDirectory(this.dir);
            string source = Path.Combine(this.dir, "team.zip");
            File.WriteAllBytes(source, new byte[] { 1, 2, 3 });

            // FileShare.Read lets the copy open the file for reading while this handle stays open.
            using (new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                await new LocalBackupDestination(2, Path.Combine(this.dir, "second"), "second", true).PerformFileOperationAsync(source, "team.zip", DataSyncFileOperation.Create);
            }

            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(this.dir, "second", "team.zip")));
        }

        [Fact]
        public void SettingsTabShowsSavedPeriodAndSavesNewChoice()
        {
            var config = this.NewConfig();
            var settingsModel = new SettingsModel(new SystemInfo { Config = config });
            settingsModel.BackupPeriodChanged += ts => config.BackupPeriod = ts;
            var view = new SettingsView();
            new SettingsPresenter(settingsModel, view, null, null);
            // Exactly one ComboBox must sit in Panel1, or Single throws.
            var periods = view.splitContainer1.Panel1.Controls.OfType<ComboBox>().Single();

            Assert.Equal("3 days", periods.SelectedItem);
            // Setting SelectedItem goes through the presenter to the model's event; "1 month" is
            // saved as 30 days.
            periods.SelectedItem = "1 month";

            Assert.Equal(TimeSpan.FromDays(30), config.BackupPeriod);
        }

        [Fact]
        public void LocalDestinationOkNeedsNameAndRootedPath()
        {
            var view = new AddLocalBackupDestinationView();
            // Controls are looked up by name, so renaming them breaks these lookups.
            Control ok = view.Controls["okButton"];

            view.Controls["localDestinationTextBox"].Text = this.dir;
            Assert.False(ok.Enabled);
            view.Controls["backupDestinationNameTextBox"].Text = "Local";
            Assert.True(ok.Enabled);
            view.Controls["backupDestinationNameTextBox"].Text = string.Empty;
            Assert.False(ok.Enabled);

            var relative = new AddLocalBackupDestinationView();
            relative.Controls["backupDestinationNameTextBox"].Text = "Local";
            // A relative path keeps OK disabled even with a name.
            relative.Controls["localDestinationTextBox"].Text = "backup";
            Assert.False(relative.Controls["okButton"].Enabled);
        }

        [Fact]
        public void DestinationListShowsLocalAndDropboxRowsAndFollowsTheConfig()
        {
            var config = this.NewConfig();
            config.BackupDestinations.Add(new DropboxBackupDestination("TalraRex_Storage", 2, BackupDestinationType.Dropbox, "Dropbox", "token", true));
            // Joined as MainForm joins them.
            var model = new BackupDestinationsModel(new ReadOnlyCollection<IBackupDestination>(config.BackupDestinations));
            model.BackupDestinationRemovalRequired += d => config.BackupDestinations.Remove(d);
            // Each change hands the model a fresh read-only view of the config's list.
            config.BackupDestinationsChanged += () => ((Container.Models.Interfaces.IBackupDestinationsModelIn)model).BackupDestinationsChanged(new ReadOnlyCollection<IBackupDestination>(config.BackupDestinations));
            var view = new BackupDestinationsView("Remove {0}?", "Remove");
            new BackupDestinationsPresenter(model, view, null);
            // A DataGridView only fills its rows once it has a handle, hence Show.
            view.Show();
            Func<string[]> rows = () => view.Controls.OfType<DataGridView>().Single().Rows.Cast<DataGridViewRow>()
                .Select(r => string.Join("|", r.Cells.Cast<DataGridViewCell>().Select(c => c.FormattedValue))).ToArray();

            // Cells in column order joined by "|": type, path or folder, name, Enabled.
            Assert.Equal(new[] { "Local|" + Path.Combine(this.dir, "local") + "|Local|True", "Dropbox|TalraRex_Storage|Dropbox|True" }, rows());

            // Unticking Enabled changes the destination and the config once.
            int changes = 0;
            // Counted from here, so only the edit below is seen.
            config.PropertyChanged += (o, e) => changes++;
            DataGridView grid = view.Controls.OfType<DataGridView>().Single();
            grid.CurrentCell = grid.Rows[0].Cells["Enabled"];
            grid.BeginEdit(false);
            ((IDataGridViewEditingCell)grid.CurrentCell).EditingCellFormattedValue = false;
            grid.NotifyCurrentCellDirty(true);
            // Begin edit, set the value, mark the cell dirty, then end the edit: this commits the
            // checkbox the way a click does.
            grid.EndEdit();
            Assert.False(config.BackupDestinations[0].Enabled);
            Assert.Equal(1, changes);

            // Removal goes model → config → BackupDestinationsChanged → grid, so the grid shows
            // the config's new list.
            model.RemoveBackupDestination(config.BackupDestinations[0]);
            Assert.Equal(new[] { "Dropbox|TalraRex_Storage|Dropbox|True" }, rows());
            // The shown form is disposed here, since Dispose only cleans up the folder.
            view.Dispose();
        }
    }
}
