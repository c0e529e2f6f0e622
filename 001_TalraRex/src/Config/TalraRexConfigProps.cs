/*
 * Holds the current-format settings as a data contract; AccessToken starts empty and every
 * assignment raises a change notification, even for an unchanged value.
 */
using System.Runtime.Serialization;
using Container.Services.Config;

namespace TalraRex.Config
{
    [DataContract(Namespace = "")]
    public class TalraRexConfigProps : ConfigProps
    {
        [DataMember]
        public string AccessToken
        {
            get => accessToken;

            set
            {
                accessToken = value;
                RaisePropertyChanged(nameof(AccessToken));
            }
        }

        string accessToken = string.Empty;
    }
}
