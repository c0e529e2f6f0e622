/*
 * Pairs a local file with its name relative to the destination and the operation to perform. Both
 * names go through the trailing-slash check of LocalDataSyncCommand, so either one ending in a
 * slash makes the constructor throw.
 */
namespace Container.Services.BackupEngine
{
    public class RemoteDataSyncCommand
    {
        public string LocalFileName { get; private set; }

        public string RemoteRelativeFileName { get; private set; }

        public DataSyncFileOperation Operation { get; private set; }

        public RemoteDataSyncCommand(string localFileName, string remoteRelativeFileName, DataSyncFileOperation operation)
        {
            LocalDataSyncCommand.ThrowIfDirectoryInsteadOfFile(localFileName);
            LocalDataSyncCommand.ThrowIfDirectoryInsteadOfFile(remoteRelativeFileName);
            
            LocalFileName = localFileName;
            RemoteRelativeFileName = remoteRelativeFileName;
            Operation = operation;
        }
    }
}
