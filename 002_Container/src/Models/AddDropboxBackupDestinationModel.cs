/*
 * Model behind adding a Dropbox destination. It reads and writes the shared config's destination
 * list directly and supplies texts, default paths, a unique default name and a fresh ID. Adding
 * goes straight into IConfigProps.BackupDestinations, whereas the local model relays its addition
 * through an event.
 */
using Container.StaticData;
using Container.Models.Interfaces;
using Container.Services.Config;
using Container.Services.BackupEngine.BackupDestinations;
using System.Collections.Generic;
using Utils;

namespace Container.Models
{
    public class AddDropboxBackupDestinationModel : IAddDropboxBackupDestinationModel, IAddDropboxBackupDestinationModelOut, IAddDropboxBackupDestinationModelIn
    {
        private IConfigProps configProps = null;
        private ITexts texts = null;

        public AddDropboxBackupDestinationModel(IConfigProps configProps, ITexts texts)
        {
            this.configProps = configProps;
            this.texts = texts;
        }

        public void AddNewDropboxBackupDestination(DropboxBackupDestination dbd)
        {
            Logger.Trace("AddDropboxBackupDestinationModel.AddNewDropboxBackupDestination: {0}", dbd.ToString());
            // Added straight to the config's ObservableCollection, so that collection's change
            // listeners see the new destination at once.
            this.configProps.BackupDestinations.Add(dbd);
        }

        public string GetDefaultName()
        {
            List<string> existingNames = new List<string>();
            foreach (var d in configProps.BackupDestinations)
            {
                existingNames.Add(d.Name);
            }

            // The names of all current destinations are passed so that UniqueNameCreator can
            // choose a default that none of them already uses.
            return UniqueNameCreator.GetUniqueName(existingNames, texts.DropboxDefaultName);
        }

        public string GetDropboxChangeablePath()
        {
            return texts.DropboxDefaultChangeablePath;
        }

        public string GetDropboxFixedPath()
        {
            return texts.DropboxFixedPath;
        }

        public int GetNewBackupDestinationID()
        {
            // A new provider is built over the current list on every call, so the ID takes account
            // of destinations added since the last call.
            return new BackupDestinationIDProvider(this.configProps.BackupDestinations).GetNewBackupDestinationID();
        }

        public ITexts GetTexts()
        {
            return this.texts;
        }
    }
}
