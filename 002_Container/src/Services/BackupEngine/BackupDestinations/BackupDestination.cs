/*
 * Common base for backup destinations. It holds the id, type, name and enabled flag as
 * data-contract members, and each of its property setters raises PropertyChanged so bound views
 * see changes. Derived classes supply the summary text, the used-space figure, and the file and
 * folder operations that the backup engine replays on them.
 */
namespace Container.Services.BackupEngine.BackupDestinations
{
    using System;
    using System.Runtime.Serialization;
    using System.Threading.Tasks;
    using ComponentType = System.ComponentModel;

    /// <summary>
    /// Base type for backup destination
    /// </summary>
    [DataContract(Namespace = "")]
    public abstract class BackupDestination : IBackupDestination, ComponentType.INotifyPropertyChanged
    {
        public abstract string Summary { get; }

        #region public methods
        public abstract Task<long> GetBackupDesinationUsedSpaceBytesAsync();

        public abstract Task PerformFileOperationAsync(string localFileName, string relativeRemoteFileName, DataSyncFileOperation fileOperations);

        public abstract Task PerformFolderOperationAsync(string relativeFolderName, DataSyncFolderOperation folderOperation);

        #endregion
        #region INotifyPropertyChanged

        public virtual event ComponentType.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Virtual so derived classes can replace it. The setters here and in the derived classes
        /// call it with their property name, and it does nothing when there is no subscriber.
        /// </summary>
        public virtual void RaisePropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new ComponentType.PropertyChangedEventArgs(propName));
            }
        }

        #endregion

        /// <summary>
        /// backup destination ID
        /// </summary>
        [DataMember]
        public int ID
        {
            get
            {
                return id;
            }
            // The setter is private, so the id is fixed by the constructor and cannot be changed
            // from outside this class.
            private set
            {
                id = value;
                RaisePropertyChanged("ID");
            }
        }

        /// <summary>
        /// backup destination type
        /// </summary>
        [DataMember]
        public BackupDestinationType Type
        {
            get
            {
                return type;
            }
            // Also private: a destination's type is set only by the constructor.
            private set
            {
                type = value;
                RaisePropertyChanged("Type");
            }
        }

        /// <summary>
        /// name. can be used for UI
        /// </summary>
        [DataMember]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// true - enable this destination.
        /// we need this if we want to temporarily disable it without deleting
        /// </summary>
        [DataMember]
        public bool Enabled
        {
            get { return enabled; }
            set 
            { 
                enabled = value;
                RaisePropertyChanged("Enabled");
            }
        }

        #region private Fields

        /// <summary>
        /// These defaults are replaced at once by the constructor, which assigns every field
        /// through its setter.
        /// </summary>
        private int id = 0;
        private BackupDestinationType type = BackupDestinationType.Local;
        private string name = string.Empty;
        private bool enabled = false;

        #endregion

        /// <summary>
        /// Each assignment goes through a setter and raises PropertyChanged, although no handler
        /// can be attached yet while the constructor runs.
        /// </summary>
        public BackupDestination(int id, BackupDestinationType type, string name, bool enabled)
        {
            this.ID = id;
            this.Type = type;
            this.Name = name;
            this.Enabled = enabled;
        }
    }
}
