namespace Container.Views.Interfaces
{
    /// <summary>
    /// Name and full Dropbox path of a destination configured in the add-Dropbox view.
    /// </summary>
    public class DropboxBackupDestinationParams
    {
        public DropboxBackupDestinationParams(string name, string fullDropboxPath)
        {
            Name = name;
            FullDropboxPath = fullDropboxPath;
        }

        public string Name { get; private set; }

        public string FullDropboxPath { get; private set; }
    }
}
