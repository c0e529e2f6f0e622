using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.Serialization;
using Container.Services.BackupEngine.BackupDestinations;

namespace Container.Services.Config
{
    /// <summary>
    /// Settings kept between starts. Every set raises PropertyChanged (ConfigCreator saves on it)
    /// and the member's own Changed event, if it has one. DataContractSerializer runs no
    /// constructor or field initializer on load, so the destination hooks are made again in
    /// OnDeserialized.
    /// </summary>
    [DataContract(Namespace = "")]
    [KnownType(typeof(LocalBackupDestination))]
    [KnownType(typeof(DropboxBackupDestination))]
    public class ConfigProps : IConfigProps
    {
        /// <summary>
        /// Each setter raises PropertyChanged first and the member's own event after it,
        /// synchronously on the setter's thread.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        public event Action BackedBytesOnTheLastRunChanged;
        public event Action LastBackupAtChanged;
        public event Action NextBackupAtChanged;
        public event Action TotalBytesCompletedChanged;
        public event Action BackupPeriodChanged;
        public event Action LastVersionCheckTimeChanged;
        public event Action VersionCheckPeriodChanged;
        public event Action BackupDestinationsChanged;

        [DataMember]
        public int? ConfigVersion
        {
            get
            {
                return this.configVersion;
            }
            set
            {
                // No setter compares with the old value; setting the same value again still raises
                // the events and a save.
                this.configVersion = value;
                this.RaisePropertyChanged(nameof(ConfigVersion));
            }
        }

        [DataMember]
        public long? BackedBytesOnTheLastRun
        {
            get
            {
                return this.backedBytesOnTheLastRun;
            }
            set
            {
                this.backedBytesOnTheLastRun = value;
                this.RaisePropertyChanged(nameof(BackedBytesOnTheLastRun));
                this.BackedBytesOnTheLastRunChanged?.Invoke();
            }
        }

        [DataMember]
        public DateTime? LastBackupAt
        {
            get
            {
                return this.lastBackupAt;
            }
            set
            {
                this.lastBackupAt = value;
                this.RaisePropertyChanged(nameof(LastBackupAt));
                this.LastBackupAtChanged?.Invoke();
            }
        }

        [DataMember]
        public DateTime? NextBackupAt
        {
            get
            {
                return this.nextBackupAt;
            }
            set
            {
                this.nextBackupAt = value;
                this.RaisePropertyChanged(nameof(NextBackupAt));
                this.NextBackupAtChanged?.Invoke();
            }
        }

        [DataMember]
        public long? TotalBytesCompleted
        {
            get
            {
                return this.totalBytesCompleted;
            }
            set
            {
                this.totalBytesCompleted = value;
                this.RaisePropertyChanged(nameof(TotalBytesCompleted));
                this.TotalBytesCompletedChanged?.Invoke();
            }
        }

        [DataMember]
        public string SystemProp
        {
            get
            {
                return this.systemProp;
            }
            set
            {
                this.systemProp = value;
                this.RaisePropertyChanged(nameof(SystemProp));
            }
        }

        /// <summary>
        /// Adding, removing or changing a destination raises BackupDestinationsChanged, as does
        /// setting a new collection.
        /// </summary>
        [DataMember]
        public ObservableCollection<IBackupDestination> BackupDestinations
        {
            get
            {
                return this.backupDestinations;
            }
            set
            {
                // Unhooked before the field changes, so the old collection and its items stop
                // raising this object's events. Hooking comes after the assignment so the new
                // collection is the one hooked.
                this.UnhookBackupDestinations();
                this.backupDestinations = value;
                this.HookBackupDestinations();
                // Raised even when the new value is null.
                this.RaiseBackupDestinationsChanged();
            }
        }

        [DataMember]
        public TimeSpan? BackupPeriod
        {
            get
            {
                return this.backupPeriod;
            }
            set
            {
                this.backupPeriod = value;
                this.RaisePropertyChanged(nameof(BackupPeriod));
                this.BackupPeriodChanged?.Invoke();
            }
        }

        [DataMember]
        public bool? CloseNotificationShown
        {
            get
            {
                return this.closeNotificationShown;
            }
            set
            {
                this.closeNotificationShown = value;
                this.RaisePropertyChanged(nameof(CloseNotificationShown));
            }
        }

        [DataMember]
        public bool? MinimizeNotificationShown
        {
            get
            {
                return this.minimizeNotificationShown;
            }
            set
            {
                this.minimizeNotificationShown = value;
                this.RaisePropertyChanged(nameof(MinimizeNotificationShown));
            }
        }

        [DataMember]
        public bool? CheckForNewVersion
        {
            get
            {
                return this.checkForNewVersion;
            }
            set
            {
                this.checkForNewVersion = value;
                this.RaisePropertyChanged(nameof(CheckForNewVersion));
            }
        }

        [DataMember]
        public string InstallId
        {
            get
            {
                return this.installId;
            }
            set
            {
                this.installId = value;
                this.RaisePropertyChanged(nameof(InstallId));
            }
        }

        [DataMember]
        public DateTime? LastVersionCheckTime
        {
            get
            {
                return this.lastVersionCheckTime;
            }
            set
            {
                this.lastVersionCheckTime = value;
                this.RaisePropertyChanged(nameof(LastVersionCheckTime));
                this.LastVersionCheckTimeChanged?.Invoke();
            }
        }

        [DataMember]
        public TimeSpan? VersionCheckPeriod
        {
            get
            {
                return this.versionCheckPeriod;
            }
            set
            {
                this.versionCheckPeriod = value;
                this.RaisePropertyChanged(nameof(VersionCheckPeriod));
                this.VersionCheckPeriodChanged?.Invoke();
            }
        }

        [DataMember]
        public bool? FirstRunInitPerformed
        {
            get
            {
                return this.firstRunInitPerformed;
            }
            set
            {
                this.firstRunInitPerformed = value;
                this.RaisePropertyChanged(nameof(FirstRunInitPerformed));
            }
        }

        [DataMember]
        public bool? UpdateToBetaVersion
        {
            get
            {
                return this.updateToBetaVersion;
            }
            set
            {
                this.updateToBetaVersion = value;
                this.RaisePropertyChanged(nameof(UpdateToBetaVersion));
            }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Unhooking first keeps each handler attached once, even if the setter already hooked
            // them during load. No one has subscribed to PropertyChanged yet, so loading raises no
            // save.
            this.UnhookBackupDestinations();
            this.HookBackupDestinations();
        }

        private void HookBackupDestinations()
        {
            // A null collection has nothing to hook; the setter or SetDefaults hooks one later.
            if (this.backupDestinations != null)
            {
                this.backupDestinations.CollectionChanged += this.backupDestinations_CollectionChanged;
                foreach (IBackupDestination backupDestination in this.backupDestinations)
                {
                    backupDestination.PropertyChanged += this.backupDestination_PropertyChanged;
                }
            }
        }

        private void UnhookBackupDestinations()
        {
            if (this.backupDestinations != null)
            {
                this.backupDestinations.CollectionChanged -= this.backupDestinations_CollectionChanged;
                foreach (IBackupDestination backupDestination in this.backupDestinations)
                {
                    backupDestination.PropertyChanged -= this.backupDestination_PropertyChanged;
                }
            }
        }

        private void backupDestinations_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Replace fills both lists. Old items are unhooked first, so an item put back in its
            // own place ends hooked once.
            if (e.OldItems != null)
            {
                foreach (IBackupDestination backupDestination in e.OldItems)
                {
                    backupDestination.PropertyChanged -= this.backupDestination_PropertyChanged;
                }
            }

            if (e.NewItems != null)
            {
                foreach (IBackupDestination backupDestination in e.NewItems)
                {
                    // New items are hooked so that later edits to them also count as a change of
                    // the list.
                    backupDestination.PropertyChanged += this.backupDestination_PropertyChanged;
                }
            }

            this.RaiseBackupDestinationsChanged();
        }

        private void backupDestination_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property of any destination counts as a change of the whole list; the property
            // name is not passed on.
            this.RaiseBackupDestinationsChanged();
        }

        private void RaiseBackupDestinationsChanged()
        {
            // Named BackupDestinations, so ConfigCreator saves the whole config, destinations
            // included.
            this.RaisePropertyChanged(nameof(BackupDestinations));
            this.BackupDestinationsChanged?.Invoke();
        }

        private int? configVersion;
        private long? backedBytesOnTheLastRun;
        private DateTime? lastBackupAt;
        private DateTime? nextBackupAt;
        private long? totalBytesCompleted;
        private string systemProp;
        private ObservableCollection<IBackupDestination> backupDestinations;
        private TimeSpan? backupPeriod;
        private bool? closeNotificationShown;
        private bool? minimizeNotificationShown;
        private bool? checkForNewVersion;
        private string installId;
        private DateTime? lastVersionCheckTime;
        private TimeSpan? versionCheckPeriod;
        private bool? firstRunInitPerformed;
        private bool? updateToBetaVersion;
    }
}
