/*
 * Model for choosing a destination type; it only hands back the static data its constructor
 * received.
 */
using Container.Models.Interfaces;
using Container.StaticData;

namespace Container.Models
{
    internal class AddBackupDestinationModel : IAddBackupDestinationModel
    {
        private IStaticData data = null;
        public AddBackupDestinationModel(IStaticData data)
        {
            this.data = data;
        }

        public IStaticData GetStaticData()
        {
            return this.data;
        }

    }
}
