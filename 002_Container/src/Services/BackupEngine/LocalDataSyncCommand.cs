/*
 * Pairs a local file name with the sync operation to perform on it. Both values are set once, in
 * the constructor.
 */
namespace Container.Services.BackupEngine
{
    using System;

    public class LocalDataSyncCommand
    {
        public string LocalFileName { get; private set; }

        public DataSyncFileOperation Operation { get; private set; }

        public LocalDataSyncCommand(string localFileName, DataSyncFileOperation operation)
        {
            ThrowIfDirectoryInsteadOfFile(localFileName);

            LocalFileName = localFileName;
            Operation = operation;
        }

        /// <summary>
        /// Rejects names ending in a backslash or a slash, such as C:\data\, as folder names; a
        /// null name throws from EndsWith.
        /// </summary>
        public static void ThrowIfDirectoryInsteadOfFile(string localFileName)
        {
            if (localFileName.EndsWith("\\") ||
                localFileName.EndsWith("/"))
            {
                throw new InvalidOperationException("Local file name ends with slash, so it seems it is not a valid file name.");
            }
        }
    }
}
