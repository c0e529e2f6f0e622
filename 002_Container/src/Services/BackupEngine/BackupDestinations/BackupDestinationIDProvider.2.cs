namespace Container.Services.BackupEngine.BackupDestinations
{
}
