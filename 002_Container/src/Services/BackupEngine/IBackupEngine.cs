namespace Container.Services.BackupEngine
{
    /// <summary>
    /// Backup engine type that BackupEngine implements.
    /// </summary>
    public interface IBackupEngine
    {
    }
}
