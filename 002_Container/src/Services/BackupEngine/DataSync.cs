/*
 * Operations applied at a destination: folders are created or removed; files are created, updated
 * or removed.
 */
using Container.Services.BackupEngine.BackupDestinations;
using Utils;
using Container.StaticData;

namespace Container.Services.BackupEngine
{
    public enum DataSyncFolderOperation { Create, Remove }
    public enum DataSyncFileOperation { Create, Update, Remove }
}
