/*
 * Backs up to a folder on the local file system. Relative names are joined to FullPath; file
 * commands copy or delete files there, and folder commands create or delete directories. The used
 * space it reports is the size of the FullPath folder. Setting FullPath raises PropertyChanged,
 * and the path is saved as a data-contract member.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Utils;

namespace Container.Services.BackupEngine.BackupDestinations
{
    [DataContract(Namespace = "")]
    public class LocalBackupDestination : BackupDestination
    {
        #region public properties

        #region json properties
        /// <summary>
        /// Valid full path
        /// </summary>
        [DataMember]
        public string FullPath
        {
            get
            {
                return fullPath;
            }
            set
            {
                fullPath = value;

                RaisePropertyChanged("FullPath");
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// The summary shown for this destination is its folder path.
        /// </summary>
        public override string Summary
        {
            get
            {
                return FullPath;
            }
        }

        private string fullPath = string.Empty;

        #region static methods summary

        /// <summary>
        /// The type is always Local here; the id, name and enabled flag are passed to the base
        /// constructor.
        /// </summary>
        public LocalBackupDestination(int backupDestinationId, string path, string name, bool enabled)
            : base(backupDestinationId, BackupDestinationType.Local, name, enabled)
        {
            this.FullPath = path;
        }

        #endregion

        /// <summary>
        /// Measures the whole FullPath folder through SizeUtils and logs the byte count before
        /// returning it.
        /// </summary>
        public override async Task<long> GetBackupDesinationUsedSpaceBytesAsync()
        {
            long result = await SizeUtils.GetDirectorySizeAsync(FullPath);

            Logger.Trace("LocalBackupDestination.GetBackupDesinationUsedSpaceBytesAsync: result: {0}", result);

            return result;
        }

        /// <summary>
        /// Create and Update both copy the file and replace any file already there; Create only
        /// adds a warning when the file exists. Remove deletes on the thread pool and only logs a
        /// warning when the file is missing. Any other operation value does nothing.
        /// </summary>
        public override async Task PerformFileOperationAsync(string localFileName, string relativeRemoteFileName, DataSyncFileOperation fileOperations)
        {
            string remoteFileLocation = Path.Combine(FullPath, relativeRemoteFileName);

            if (fileOperations == DataSyncFileOperation.Create)
            {
                if (File.Exists(remoteFileLocation))
                {
                    Logger.Warn("LocalBackupDestination.PerformFileOperationAsync: remote file exists: {0}", remoteFileLocation);
                }

                await CopyFileAsync(localFileName, remoteFileLocation);
            }
            else if (fileOperations == DataSyncFileOperation.Update)
            {
                await CopyFileAsync(localFileName, remoteFileLocation);
            }
            else if (fileOperations == DataSyncFileOperation.Remove)
            {
                if (File.Exists(remoteFileLocation))
                {
                    await Task.Run(() =>
                    {
                        File.Delete(remoteFileLocation);
                    });
                }
                else
                {
                    Logger.Warn("LocalBackupDestination.PerformFileOperationAsync: remote file doesn't exist: {0}", remoteFileLocation);
                }
            }
        }

        /// <summary>
        /// Opens the source with FileShare.ReadWrite, so a file that another process still has open
        /// for writing can be read. The destination folder and any missing parent folders are
        /// created first, and File.Create truncates an existing file before the copy.
        /// </summary>
        private async Task CopyFileAsync(string sourcePath, string destinationPath)
        {
            using (Stream source = File.Open(sourcePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                var directory = Path.GetDirectoryName(destinationPath);
                // GetDirectoryName gives null for a root path; in that case no folder is created.
                if (!string.IsNullOrEmpty(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                using (Stream destination = File.Create(destinationPath))
                {
                    await source.CopyToAsync(destination);
                }
            }
        }

        /// <summary>
        /// The whole operation runs on the thread pool. Remove deletes the folder recursively, and
        /// an unknown operation throws InvalidOperationException, which the returned task carries
        /// to the caller.
        /// </summary>
        public override async Task PerformFolderOperationAsync(string relativeFolderName, DataSyncFolderOperation folderOperation)
        {
            await Task.Run(() =>
            {
                string remoteFolderLocation = Path.Combine(FullPath, relativeFolderName);

                Logger.Trace("LocalBackupDestination.PerformFolderOperationAsync: remoteFolderLocation: {0}", remoteFolderLocation);

                if (folderOperation == DataSyncFolderOperation.Create)
                {
                    Directory.CreateDirectory(remoteFolderLocation);
                }
                else if (folderOperation == DataSyncFolderOperation.Remove)
                {
                    Directory.Delete(remoteFolderLocation, true);
                }
                else
                {
                    throw new InvalidOperationException(string.Format("LocalBackupDestination.PerformFolderOperationAsync: unknown folderOperation: {0}", folderOperation));
                }
            });
        }
    }
}
