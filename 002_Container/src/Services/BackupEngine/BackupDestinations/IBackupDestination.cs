/*
 * Common shape of every backup target, whether local, network or Dropbox. It has an ID, type, name
 * and enabled flag marked DataMember, plus a display summary. Async operations measure the used
 * space and create, update or remove files and folders given by relative path.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace Container.Services.BackupEngine.BackupDestinations
{
    public enum BackupDestinationType { Local, Network, Dropbox }

    public interface IBackupDestination : INotifyPropertyChanged
    {
        void RaisePropertyChanged(string propName);

        [DataMember]
        int ID { get; }

        [DataMember]
        BackupDestinationType Type { get; }

        [DataMember]
        string Name { get; set; }

        [DataMember]
        bool Enabled { get; set; }

        string Summary { get; }

        Task<long> GetBackupDesinationUsedSpaceBytesAsync();
        Task PerformFileOperationAsync(string localFileName, string relativeRemoteFileName, DataSyncFileOperation fileOperations);
        Task PerformFolderOperationAsync(string relativeFolderName, DataSyncFolderOperation folderOperation);
    }
}
