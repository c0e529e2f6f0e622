/*
 * Model for the destinations list. Removal requests leave through
 * BackupDestinationRemovalRequired. The host reports list changes in through the explicit
 * IBackupDestinationsModelIn method, which raises them again as the BackupDestinationsChanged
 * event for presenters.
 */
using System;
using System.Collections.ObjectModel;
using Container.Models.Interfaces;
using Container.Services.BackupEngine.BackupDestinations;

namespace Container.Models
{
    public class BackupDestinationsModel : IBackupDestinationsModel, IBackupDestinationsModelOut, IBackupDestinationsModelIn
    {
        public event Action<IBackupDestination> BackupDestinationRemovalRequired;
        public event Action<ReadOnlyCollection<IBackupDestination>> BackupDestinationsChanged;

        /// <summary>
        /// Set only by the constructor; whether it reflects later changes depends on the list it
        /// wraps.
        /// </summary>
        ReadOnlyCollection<IBackupDestination> dests = null;

        public BackupDestinationsModel(ReadOnlyCollection<IBackupDestination> dests)
        {
            this.dests = dests;
        }
        public ReadOnlyCollection<IBackupDestination> GetBackupDestinations()
        {
            return this.dests;
        }

        public void RemoveBackupDestination(IBackupDestination backupDestinationToRemove)
        {
            if (this.BackupDestinationRemovalRequired != null)
                this.BackupDestinationRemovalRequired(backupDestinationToRemove);
        }

        /// <summary>
        /// Implemented explicitly because the class already has an event with this name; it can be
        /// reached only through IBackupDestinationsModelIn.
        /// </summary>
        void IBackupDestinationsModelIn.BackupDestinationsChanged(ReadOnlyCollection<IBackupDestination> dests)
        {
            if (BackupDestinationsChanged != null)
                this.BackupDestinationsChanged(dests);
        }
    }
}
