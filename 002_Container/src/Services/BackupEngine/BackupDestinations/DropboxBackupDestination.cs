/*
 * Backs up to a Dropbox folder. Each file or folder command is mapped to a path under
 * FullDropboxPath, converted to Dropbox's path form and sent through a new DropboxClient built
 * from AccessToken. Create uploads in Add mode and Update in Overwrite mode, both after reading
 * the whole local file into memory; Remove deletes the path. The path and token are data-contract
 * members, so they are saved with the rest of the destination, and setting them raises
 * PropertyChanged.
 */
using System.IO;
using System.Runtime.Serialization;
using Dropbox.Api;
using Dropbox.Api.Files;
using System.ComponentModel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Container.Services.BackupEngine.BackupDestinations
{
    [DataContract(Namespace = "")]
    public class DropboxBackupDestination : BackupDestination
    {
        #region public properties

        #region json properties
        [DataMember]
        public string FullDropboxPath
        {
            get
            {
                return fullDropboxPath;
            }
            set
            {
                fullDropboxPath = value;
                RaisePropertyChanged("FullDropboxPath");
            }
        }

        [DataMember]
        public string AccessToken
        {
            get
            {
                return accessToken;
            }
            set
            {
                accessToken = value;
                RaisePropertyChanged("AccessToken");
            }
        }
        #endregion

        #endregion

        #region private Fields
        private string fullDropboxPath = string.Empty;
        private string accessToken = string.Empty;
        #endregion

        #region static methods summary

        /// <summary>
        /// Unlike the local destination, the type is passed in by the caller rather than fixed
        /// here; the path and token are set through their setters after the base constructor runs.
        /// </summary>
        public DropboxBackupDestination(string fullDropboxPath, int id, BackupDestinationType type, string name, string accessToken, bool enabled)
            : base(id, type, name, enabled)
        {
            FullDropboxPath = fullDropboxPath;
            AccessToken = accessToken;
        }

        #endregion

        /// <summary>
        /// The summary shown for this destination is just its Dropbox path.
        /// </summary>
        public override string Summary
        {
            get
            {
                return FullDropboxPath;
            }
        }

        public override async Task<long> GetBackupDesinationUsedSpaceBytesAsync()
        {
            const long result = 0;

            return result;
        }

        /// <summary>
        /// Turns a combined Windows-style path into Dropbox form. A missing leading slash is added
        /// first, and then every backslash becomes a forward slash. For example, "backups" combined
        /// with "docs\a.txt" gives "backups\docs\a.txt", then "/backups\docs\a.txt", then
        /// "/backups/docs/a.txt".
        /// </summary>
        private string NormalizeDropboxName(string name)
        {
            // dropbox names should start with /
            if (!name.StartsWith("/"))
            {
                name = "/" + name;
            }

            // replace windows separators with dropbox separators
            name = name.Replace(@"\", "/");

            return name;
        }

        /// <summary>
        /// Builds the remote path from FullDropboxPath and the relative name, then runs one Dropbox
        /// call. An operation value other than Create, Update or Remove sends nothing. Errors from
        /// the Dropbox API are not caught here, so they pass to the caller.
        /// </summary>
        public override async Task PerformFileOperationAsync(string localFileName, string relativeRemoteFileName, 
            DataSyncFileOperation fileOperation)
        {
            Utils.Logger.Trace("DropboxBackupDestination.PerformFileOperationAsync: ");
            Utils.Logger.Trace("                                     localFileName: {0}", localFileName);
            Utils.Logger.Trace("                            relativeRemoteFileName: {0}", relativeRemoteFileName);
            Utils.Logger.Trace("                                    fileOperations: {0}", fileOperation);

            // combine names
            string fullRemoteFileName = Path.Combine(FullDropboxPath, relativeRemoteFileName);
            fullRemoteFileName = NormalizeDropboxName(fullRemoteFileName);

            Utils.Logger.Trace("                                fullRemoteFileName: {0}", fullRemoteFileName);

            // A new client is created for each call and is disposed when the operation finishes.
            using (var dbx = new DropboxClient(AccessToken))
            {
                if (fileOperation == DataSyncFileOperation.Create)
                {
                    // Add mode does not replace a file that already exists at that path. The whole
                    // local file is read into memory before the upload starts.
                    await dbx.Files.UploadAsync(
                        new CommitInfo(fullRemoteFileName, WriteMode.Add.Instance),
                        new MemoryStream(File.ReadAllBytes(localFileName)));
                }
                else if (fileOperation == DataSyncFileOperation.Update)
                {
                    // Overwrite mode replaces any file already stored at the path.
                    await dbx.Files.UploadAsync(
                        new CommitInfo(fullRemoteFileName, WriteMode.Overwrite.Instance),
                        new MemoryStream(File.ReadAllBytes(localFileName)));
                }
                else if (fileOperation == DataSyncFileOperation.Remove)
                {
                    // DeleteAsync removes the item at the normalized path; the same call is used
                    // for folders.
                    await dbx.Files.DeleteAsync(fullRemoteFileName);
                }
            }
        }

        /// <summary>
        /// The text contains the id, enabled flag, path and name, and leaves out the access token.
        /// </summary>
        public override string ToString()
        {
            return string.Format("DropboxBackupDestination: id: {0} enabled: {1} fullPath: {2}, name: {3}",
                ID, Enabled,
                FullDropboxPath,
                Name);
        }

        /// <summary>
        /// Uses the same path handling as the file operations. Create makes the folder, and Remove
        /// deletes it through the same delete call used for files; any other value does nothing.
        /// </summary>
        public override async Task PerformFolderOperationAsync(string relativeFolderName, DataSyncFolderOperation folderOperation)
        {
            Utils.Logger.Trace("DropboxBackupDestination.PerformFolderOperationAsync: ");
            Utils.Logger.Trace("                            relativeRemoteFolderName: {0}", relativeFolderName);
            Utils.Logger.Trace("                                     folderOperation: {0}", folderOperation);

            // combine names
            string fullRemoteFolderName = Path.Combine(FullDropboxPath, relativeFolderName);
            fullRemoteFolderName = NormalizeDropboxName(fullRemoteFolderName);

            Utils.Logger.Trace("                            fullRemoteFolderName: {0}", fullRemoteFolderName);

            using (var dbx = new DropboxClient(AccessToken))
            {
                if (folderOperation == DataSyncFolderOperation.Create)
                {
                    await dbx.Files.CreateFolderAsync(fullRemoteFolderName);
                }
                else if (folderOperation == DataSyncFolderOperation.Remove)
                {
                    await dbx.Files.DeleteAsync(fullRemoteFolderName);
                }
            }
        }
    }
}
