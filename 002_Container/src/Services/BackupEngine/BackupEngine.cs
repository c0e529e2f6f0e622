/*
 * Runs scheduled backups. StartBackupOperationsAsync starts a polling loop that checks the status
 * model once a second and calls RunBackupAsync when the next-backup time has passed. Each run
 * picks a reference local folder, lets a derived class produce file commands through
 * MakeBackupAsync, turns them into relative commands and replays them on the other configured
 * destinations, then schedules the next run. A failure is translated into a friendly message,
 * raised through ErrorOccured and retried one minute later. SetStatusModel must be called before
 * starting, because the loop and every run read and write the status model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Container.Models.Interfaces;
using Container.Services.BackupEngine.BackupDestinations;
using Container.Services.Config;
using Container.StatusControl;
using Utils;

namespace Container.Services.BackupEngine
{
    public abstract class BackupEngine : IBackupEngine
    {
        #region public methods


        /// <summary>
        /// Keeps the config and the temporary folder for later runs; the temporary folder becomes
        /// the reference destination only when no local destination is configured. The given
        /// detector is wrapped in the translator used when a run fails.
        /// </summary>
        public BackupEngine(BackupExceptionDetector customExceptionDetector,
            IConfigProps config,
            string temporaryDirectory)
        {
            configProps = config;
            this.temporaryDirectory = temporaryDirectory;
            backupExceptionTranslator = new BackupExceptionTranslator(customExceptionDetector);
        }

        /// <summary>
        /// If somebody press "Stop backups" via UI or API, we just stop all scheduled backups and will resume only after
        /// RuntTaskAsync is called (that is a kind of user interaction)
        /// </summary>
        public async Task StartBackupOperationsAsync()
        {
            Logger.Trace("BackupController.StartBackupOperations begin");
            // A second call while operations are allowed returns at once; the task from the first
            // call keeps running the loop.
            if (!isBackupOperationsAllowed)
            {
                isBackupOperationsAllowed = true;

                // BackupSystemStarted fires before the loop begins, each time operations go from
                // stopped to allowed.
                if (BackupSystemStarted != null)
                {
                    BackupSystemStarted(this, EventArgs.Empty);
                }

                // The returned task completes only when the polling loop ends, which happens when
                // the token is cancelled. A stop cancels its source for good, so each start takes
                // a new one.
                cancellationTokenSource = new CancellationTokenSource();
                await ProcessDataAsync(cancellationTokenSource.Token);
            }
            else
            {
                Logger.Trace("BackupController.StartBackupOperations backup operations are already allowed");
            }

            Logger.Trace("BackupController.StartBackupOperations end");
        }

        /// <summary>
        /// Stops backuping
        /// </summary>
        /// <param name="reason"></param>
        public void StopBackupOperationsDueInvalidLicense(string reason)
        {
            Logger.Trace("BackupController.StopBackupOperations begin");
            // Cancelling ends the Task.Delay in ProcessDataAsync, so the loop exits and the task
            // returned by StartBackupOperationsAsync completes. A backup that is already running
            // is not interrupted, because only the delay observes the token.
            if (isBackupOperationsAllowed)
            {
                isBackupOperationsAllowed = false;

                if (cancellationTokenSource != null &&
                    !cancellationTokenSource.IsCancellationRequested)
                {
                    cancellationTokenSource.Cancel();
                }
            }
            else
            {
                Logger.Trace("BackupController.StopBackupOperations backup operations are already stopped");
            }

            // The reason is raised as an error, and BackupSystemStopped fires, even when
            // operations were already stopped.
            RaiseError(reason);

            if (BackupSystemStopped != null)
            {
                BackupSystemStopped(this, EventArgs.Empty);
            }

            Logger.Trace("BackupController.StopBackupOperations end");
        }

        public async Task<int> GetTotalBackupDirectorySizeMbsAsync()
        {
            // A result of -1 means no destination is configured. Only the first configured
            // destination is measured, whatever its type. Bytes are divided by 1,048,576 with
            // integer division, so 5,242,879 bytes gives 4.
            int result = -1;

            IBackupDestination bd = configProps.BackupDestinations.FirstOrDefault();
            if (bd != null)
            {
                long usedBytes = await bd.GetBackupDesinationUsedSpaceBytesAsync();
                result = (int)(usedBytes / (1024 * 1024));
            }

            return result;
        }

        public void SetSettingsModel(ISettingsModel model)
        {
            settingsModel = model;
        }

        public void SetStatusModel(StatusModel model)
        {
            statusModel = model;
        }
        #endregion

        #region internal events
        /// <summary>
        /// Occurs when backup system is started and starts run tasks
        /// </summary>
        internal event EventHandler BackupSystemStarted;

        /// <summary>
        /// Occurs when background system is stopped
        /// </summary>
        internal event EventHandler BackupSystemStopped;

        /// <summary>
        /// Occurs if some error occured inside backup process
        /// </summary>
        internal event EventHandler<ErrorEventArgs2> ErrorOccured;

        /// <summary>
        /// Occurs when the backup is started.
        /// </summary>
        internal event EventHandler BackupStarted;

        /// <summary>
        /// Occurs when the backup is completed.
        /// </summary>
        internal event EventHandler<BackupCompletedSuccessfullyEventArgs> BackupCompletedSuccessfully;

        #endregion

        #region protected area
        #region protected properties
        /// <summary>
        /// Given through SetSettingsModel and left for derived classes; nothing in this class reads
        /// it.
        /// </summary>
        protected ISettingsModel settingsModel = null;

        /// <summary>
        /// Called once per run, after ReferenceLocalBackupDestination is set and its folder exists.
        /// The returned commands describe the file changes that are then replayed on the other
        /// destinations.
        /// </summary>
        protected abstract Task<List<LocalDataSyncCommand>> MakeBackupAsync();

        protected StatusModel statusModel = null;

        /// <summary>
        /// Set at the start of each run, before MakeBackupAsync, so derived classes can read it.
        /// The relative names of the returned commands are computed against its FullPath.
        /// </summary>
        protected LocalBackupDestination ReferenceLocalBackupDestination { get; private set; }
        #endregion
        #endregion

        #region private area
        #region private Fields
        /// <summary>
        /// Delay before the next attempt after a failed run.
        /// </summary>
        private TimeSpan errorAttemptTimeSpan = TimeSpan.FromMinutes(1);

        /// <summary>
        /// Set by a start and cleared by a stop; it keeps a second start from launching another
        /// polling loop.
        /// </summary>
        private bool isBackupOperationsAllowed = false;

        /// <summary>
        /// True for the length of a run, so a call that arrives meanwhile only logs and returns.
        /// </summary>
        private bool backupInProgress = false;

        string temporaryDirectory = string.Empty;

        protected IConfigProps configProps = null;

        /// <summary>
        /// Replaced with a new source on each start, because a stop cancels the current one for
        /// good.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        BackupExceptionTranslator backupExceptionTranslator = null;
        #endregion

        /// <summary>
        /// Runs one backup unless one is already in progress. On success the next run is set to the
        /// start time plus BackupPeriod, so a run started at 10:00 with a one-hour period is next
        /// due at 11:00 however long it took. On any failure, including having no destinations, the
        /// error is logged, translated and raised, and the next run is set one minute from now; the
        /// exception is not rethrown.
        /// </summary>
        public async Task RunBackupAsync()
        {
            // execute only once at the same time
            if (!backupInProgress)
            {
                backupInProgress = true;

                DateTime currentBackupStartedAt = DateTime.Now;
                DateTime nextBackupAt = DefaultDateTime.Value;
                bool directoryCleanupAfterBackupIsNeeded = false;

                try
                {
                    Logger.Trace("BackupControllerBase.RunBackupAsync backing up begin");
                    if (this.BackupStarted != null)
                    {
                        this.BackupStarted(this, EventArgs.Empty);
                    }

                    // first save is schedule
                    nextBackupAt = currentBackupStartedAt + configProps.BackupPeriod.Value;

                    // With no destinations, the throw below goes to the catch, so the run ends as
                    // a failure and is retried in a minute.
                    if (configProps.BackupDestinations.Count > 0)
                    {
                        // Returns either the first configured local destination or a temporary one
                        // in the temporary directory; in the second case the out flag tells this
                        // run to delete that folder afterwards.
                        this.ReferenceLocalBackupDestination = GetReferenceLocalBackupDestination(out directoryCleanupAfterBackupIsNeeded);
                        // The reference folder is created if missing, so the size measurement and
                        // MakeBackupAsync find it in place.
                        if (!Directory.Exists(this.ReferenceLocalBackupDestination.FullPath))
                        {
                            Logger.Trace("BackupControllerBase.RunBackupAsync: creating {0}", this.ReferenceLocalBackupDestination.FullPath);
                            Directory.CreateDirectory(this.ReferenceLocalBackupDestination.FullPath);
                        }

                        // The sizes before and after the run give the bytes added. For example,
                        // 10,000,000 before and 12,500,000 after reports 2,500,000; the figure is
                        // negative when files were removed.
                        long totalBytesBeforeBackup = await SizeUtils.GetDirectorySizeAsync(this.ReferenceLocalBackupDestination.FullPath);
                        DateTime startTime = DateTime.Now;

                        Logger.Trace("BackupEngine.RunBackupAsync: totalBytesBeforeBackup: {0} ({1})", 
                            totalBytesBeforeBackup, SizeUtils.SizeSuffix(totalBytesBeforeBackup));

                        List<LocalDataSyncCommand> localDataSyncCommands = await MakeBackupAsync();

                        // The relative names are lowercased before any destination sees them;
                        // the local names stay as they are, as file names may be case-sensitive.
                        List<RemoteDataSyncCommand> relativeDataSyncCommands =
                            ConvertLocalDataSyncCommandsToRemote(ReferenceLocalBackupDestination.FullPath, localDataSyncCommands);

                        // Synchronize skips the reference destination itself and applies the
                        // commands to every other configured destination.
                        await Synchronize(relativeDataSyncCommands, this.ReferenceLocalBackupDestination);

                        long totalBytesAfterBackup = await SizeUtils.GetDirectorySizeAsync(this.ReferenceLocalBackupDestination.FullPath);
                        long bytesBackedOnTheLastRun = totalBytesAfterBackup - totalBytesBeforeBackup;

                        Logger.Trace("BackupControllerBase.RunBackupAsync: totalBytesAfterBackup: {0} ({1}); bytesBackedOnTheLastRun: {2} ({3})",
                            totalBytesAfterBackup, SizeUtils.SizeSuffix(totalBytesAfterBackup),
                            bytesBackedOnTheLastRun, SizeUtils.SizeSuffix(bytesBackedOnTheLastRun));

                        if (directoryCleanupAfterBackupIsNeeded)
                        { 
                            // if we created reference local destination just for backing up to remote destinations
                            // then we have to clean it up
                            await DirectoryUtils.DeleteDirectoryNoThrowAsync(ReferenceLocalBackupDestination.FullPath);
                        }

                        Logger.Trace("BackupControllerBase.RunBackupAsync: execution time: " + (DateTime.Now - startTime).ToString(@"hh\:mm\:ss"));

                        // The recorded time is the start of the run, not its end.
                        statusModel.LastBackupAt = currentBackupStartedAt;
                        SetNextBackupAt(nextBackupAt);

                        if (BackupCompletedSuccessfully != null)
                        {
                            // The event args carry the byte difference computed above.
                            BackupCompletedSuccessfully(this, new BackupCompletedSuccessfullyEventArgs(bytesBackedOnTheLastRun));
                        }

                        Logger.Trace("BackupControllerBase.RunBackupAsync backup completed successfully");
                    }
                    else
                    {
                        Logger.Error("BackupControllerBase.RunBackupAsync: no configured backup destinations");
                        throw new InvalidOperationException("No configured backup destinations.");
                    }
                }
                catch (Exception ex)
                {
                    // The nested try stops a failure during logging, cleanup or error raising from
                    // escaping, so backupInProgress is still reset below.
                    try
                    {
                        Logger.Error("BackupControllerBase.RunBackupAsync exception: {0}", ex.Message);

                        Logger.Error("BackupControllerBase.RunBackupAsync {0}", ex.StackTrace);
                        Logger.Error("BackupControllerBase.RunBackupAsync {0}", ex.ToString());

                        // A failed run leaves no files in the temporary reference folder either.
                        if (directoryCleanupAfterBackupIsNeeded)
                        {
                            await DirectoryUtils.DeleteDirectoryNoThrowAsync(ReferenceLocalBackupDestination.FullPath);
                        }

                        string friendlyErrorMessage = string.Empty;
                        // A translated friendly message is preferred; otherwise the raw exception
                        // message is raised.
                        if (backupExceptionTranslator.TryTranslate(ex, out friendlyErrorMessage))
                        {
                            RaiseError(friendlyErrorMessage);
                        }
                        else
                        {
                            RaiseError(ex.Message);
                        }

                        nextBackupAt = DateTime.Now + errorAttemptTimeSpan;
                        SetNextBackupAt(nextBackupAt);
                    }
                    catch (Exception exx)
                    {
                        Logger.Error("BackupControllerBase.RunBackupAsync exception in catch: {0}", exx.ToString());
                    }
                }

                // Reached after both success and failure, because the catch swallows every
                // exception.
                backupInProgress = false;
            }
            else
            {
                Logger.Trace("BackupControllerBase.RunBackupAsync backup in progress, so return");
            }
        }

        /// <summary>
        /// Replays every command, in order, on each configured destination other than the reference
        /// one, awaiting each operation before starting the next. A failure on one destination
        /// therefore stops the whole sync, and later destinations are not reached. The reference is
        /// matched by object identity, so a temporary reference, which is not in the config list,
        /// leaves every configured destination to be synced.
        /// </summary>
        async Task Synchronize(List<RemoteDataSyncCommand> remoteDataSyncCommands, BackupDestination referenceLocalDestination)
        {
            Logger.Trace("BackupEngine.Synchronize begin");

            DateTime startMark = DateTime.Now;

            Logger.Trace("BackupEngine.Synchronize: files to sync:");
            foreach (RemoteDataSyncCommand remoteDataSyncCommand in remoteDataSyncCommands)
            {
                Logger.Trace("BackupEngine.Synchronize: local:     {0}", remoteDataSyncCommand.LocalFileName);
                Logger.Trace("BackupEngine.Synchronize: remote:    {0}", remoteDataSyncCommand.RemoteRelativeFileName);
                Logger.Trace("BackupEngine.Synchronize: operation: {0}", remoteDataSyncCommand.Operation);
            }

            // reference local destination doesn't need to be sync since it is a current state
            List<IBackupDestination> backupDestinations = configProps.BackupDestinations.ToList();
            Logger.Trace("BackupEngine.Synchronize: backupDestinations count: {0}", backupDestinations.Count);
            foreach (IBackupDestination backupDestination in backupDestinations)
            {
                Logger.Trace("BackupEngine.Synchronize: synchronizing {0}; type: {1}", backupDestination.Name, backupDestination.Type);

                if (backupDestination != referenceLocalDestination)
                {
                    foreach (RemoteDataSyncCommand remoteDataSyncCommand in remoteDataSyncCommands)
                    {
                        await backupDestination.PerformFileOperationAsync(remoteDataSyncCommand.LocalFileName,
                            remoteDataSyncCommand.RemoteRelativeFileName, remoteDataSyncCommand.Operation);
                    }
                }
                else
                {
                    Logger.Trace("BackupEngine.Synchronize: skip {0} since it is reference local destination", referenceLocalDestination.Name);
                }

                Logger.Trace("BackupEngine.Synchronize: synchronized {0}; type: {1}", backupDestination.Name, backupDestination.Type);
            }

            Logger.Trace("BackupEngine.Synchronize end; total execution time: {0}", DateTime.Now - startMark);
        }

        /// <summary>
        /// Keeps the order of the input commands. Local names are normalized and relative names are
        /// computed against localPath; the RemoteDataSyncCommand constructor throws if either
        /// resulting name ends with a slash.
        /// </summary>
        internal List<RemoteDataSyncCommand> ConvertLocalDataSyncCommandsToRemote(string localPath, List<LocalDataSyncCommand> localDataSyncCommands)
        {
            var remoteDataSyncCommands = new List<RemoteDataSyncCommand>();

            foreach (LocalDataSyncCommand localDataSyncCommand in localDataSyncCommands)
            {
                remoteDataSyncCommands.Add(new RemoteDataSyncCommand(
                    DirectoryUtils.NormalizePath(localDataSyncCommand.LocalFileName),
                    DirectoryUtils.GetRelativeFileName(localPath, localDataSyncCommand.LocalFileName).ToLower(),
                    localDataSyncCommand.Operation));
            }

            return remoteDataSyncCommands;
        }
        
        /// <summary>
        /// Return first local backup destination if there is at least one configured. If no local destination is
        /// configured we create temporary one just for backing up to remote destinations
        /// </summary>
        /// <param name="cleanupIsNeeded"></param>
        /// <returns></returns>
        private LocalBackupDestination GetReferenceLocalBackupDestination(out bool cleanupIsNeeded)
        {
            cleanupIsNeeded = false;

            // The first destination whose Type is Local, in config order, becomes the reference.
            IBackupDestination result = configProps.BackupDestinations.FirstOrDefault(d => d.Type == BackupDestinationType.Local);

            if (result == null)
            {
                // local doesn't exist among configured backup destinations, so we create it just temporarily for backup to remote destinations
                Logger.Trace("BackupEngine.GetLocalBackupDirectory: no local backup configured. Creating temporary local backup destination");

                // The temporary destination has id 0 and is enabled. It is not added to the
                // config, so Synchronize treats every configured destination as one to sync.
                result = new LocalBackupDestination(0, temporaryDirectory, "Internal Backup Destination", true);

                cleanupIsNeeded = true;
            }

            Logger.Trace("BackupEngine.GetLocalBackupDirectory: localBackupDestination: {0}", ((result as LocalBackupDestination).FullPath));
            return result as LocalBackupDestination;
        }

        /// <summary>
        /// Polls once a second. Only the delay observes the token, so cancellation takes effect
        /// between checks rather than during a run. RunBackupAsync catches its own exceptions, so
        /// only cancellation normally ends the loop.
        /// </summary>
        private async Task ProcessDataAsync(CancellationToken cancellationToken)
        {
            Logger.Trace("BackupControllerBase.ProcessDataAsync begin");

            while (true)
            {
                try
                {
                    // A next-backup time strictly earlier than now triggers a run. That run sets a
                    // later time, and the loop then waits again.
                    if (statusModel.NextBackupAt < DateTime.Now)
                    {
                        await RunBackupAsync();
                    }

                    await Task.Delay(1000, cancellationToken);
                }
                catch (TaskCanceledException)
                {
                    // Task delay cancellation
                    break;
                }
            }

            Logger.Trace("BackupControllerBase.ProcessDataAsync end");
        }

        /// <summary>
        /// This is the only place that writes NextBackupAt, which the polling loop compares with
        /// the current time.
        /// </summary>
        private void SetNextBackupAt(DateTime timestamp)
        {
            statusModel.NextBackupAt = timestamp;

            Logger.Trace("BackupControllerBase.SetNextBackupAt set next backup at: {0}", timestamp);    
        }

        /// <summary>
        /// Raises an error
        /// </summary>
        /// <param name="friendlyMessage">friendly result message</param>
        private void RaiseError(string friendlyMessage)
        {
            // With no subscriber, only a line about the missing handler is logged, not the message
            // itself.
            if (this.ErrorOccured != null)
            {
                var errorEventArgs = new ErrorEventArgs2();
                errorEventArgs.FriendlyMessage = friendlyMessage;
                this.ErrorOccured(this, errorEventArgs);
            }
            else
            {
                Logger.Error("BackupControllerBase.RaiseError warning: handler is null.");
            }
        }
        #endregion
    }
}
