namespace Container.Services.BackupEngine.BackupDestinations
{
    using System.Collections.Generic;

    /// <summary>
    /// Provides a new ID for saved backup destination
    /// </summary>
    public class BackupDestinationIDProvider
    {
        ICollection<IBackupDestination> dests = null;

        /// <summary>
        /// Gets all configured backup destinations and saves the set up result
        /// </summary>
        /// <param name="dests">backup destinations</param>
        public BackupDestinationIDProvider(ICollection<IBackupDestination> dests)
        {
            this.dests = dests;
        }

        /// <summary>
        /// Provides a new not uesed ID fot the backup destination
        /// </summary>
        /// <returns>ID</returns>
        public int GetNewBackupDestinationID()
        {
            // Starting from -1 makes an empty collection yield 0. Otherwise the result is the
            // largest ID plus one, so IDs 0, 3 and 7 yield 8. Gaps are never reused.
            int maxID = -1;

            if (dests.Count > 0)
            {
                foreach (IBackupDestination dest in dests)
                {
                    if (dest.ID > maxID)
                    {
                        maxID = dest.ID;
                    }
                }
            }

            maxID++;
            return maxID;
        }
    }
}
