/*
 * Exposes the old-format settings as a lazily created singleton whose access token is stored as a
 * string through GetProp and SetProp; the getter throws when the token is empty, so callers test
 * AccessToken_IsSet first.
 */
using System;
using Container.Services.Config.Obsolete;
using Utils;

namespace TalraRex.Config.Obsolete
{
    public class TalraRexConfigProvider : ConfigProvider
    {
        #region Singleton
        public static TalraRexConfigProvider Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists; the inner check stops
                // two threads that both saw null from each creating one.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new TalraRexConfigProvider();
                    }
                }

                return (TalraRexConfigProvider)instance;
            }
        } 
        #endregion

        public bool AccessToken_IsSet() => !String.IsNullOrEmpty(GetProp(nameof(AccessToken)));
        public string AccessToken
        {
            get
            {
                if (AccessToken_IsSet())
                    return GetProp(nameof(AccessToken));
                else
                    throw new InvalidOperationException("AccessToken is not set.");
            }

            set { SetProp(nameof(AccessToken), value.ToString()); }
        }
    }
}
