/*
 * Copies the access token from the old singleton-based settings into the new settings object
 * during a version 1 to version 2 settings conversion.
 */
using TalraRex.Config.Obsolete;
using Container.Services.Config;
using Container.Services.Config.Obsolete;
using Utils;

namespace TalraRex.Config
{
    public class TalraRexConfigConverter : ConfigConverterBase
    {
        public override void SpecificConvertV1_V2(IConfigProps configV2)
        {
            // Clearing the shared field makes Instance build a new TalraRexConfigProvider instead
            // of returning a cached one.
            ConfigProvider.instance = null; // Force load config provider instance (singleton)
            var v1Config = TalraRexConfigProvider.Instance;
            var v2Config = (TalraRexConfigProps)configV2;

            // An empty or unset old token is skipped, leaving the new object's empty default.
            if (v1Config.AccessToken_IsSet())
                v2Config.AccessToken = v1Config.AccessToken;
        }
    }
}
