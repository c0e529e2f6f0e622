/*
 * Model for adding a local destination that stores nothing itself. Adding and access tests are
 * raised as events for the host to act on. It only holds the default name and the destination
 * collection it was given.
 */
using System;
using System.Collections.Generic;
using Container.Models.Interfaces;
using Container.Services.BackupEngine.BackupDestinations;
using Utils;

namespace Container.Models
{
    public class AddLocalBackupDestinationModel : IAddLocalBackupDestinationModel, IAddLocalBackupDestinationModelOut, IAddLocalBackupDestinationModelIn
    {
        public event Action<LocalBackupDestination> AddLocalBackupDestination;

        public event Action<AccessTestArgs> TestAccessibilityRequired;

        string defaultName = null;
        private ICollection<IBackupDestination> dests = null;

        public AddLocalBackupDestinationModel(string defaultName, ICollection<IBackupDestination> dests)
        {
            this.defaultName = defaultName;
            this.dests = dests;
        }

        public void AddNewLocalBackupDestination(LocalBackupDestination lbd)
        {
            // With no subscriber, the destination is dropped without notice.
            if (AddLocalBackupDestination != null)
                AddLocalBackupDestination(lbd);
        }

        public ICollection<IBackupDestination> GetBackupDestinations()
        {
            return this.dests;
        }

        public string GetDefaultName()
        {
            return defaultName;
        }

        public bool TestAccessibility(IBackupDestination backupDestination)
        {
            // Result starts false and is read as soon as the handlers return. With no handler, or
            // one that leaves Result unset or sets it later, the test reports failure.
            AccessTestArgs args = new AccessTestArgs(backupDestination);
            if (this.TestAccessibilityRequired != null)
                this.TestAccessibilityRequired(args);
            return args.Result;
        }
    }
}
