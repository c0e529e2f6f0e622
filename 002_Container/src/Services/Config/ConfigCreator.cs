using System;
using Utils;

namespace Container.Services.Config
{
    /// <summary>
    /// Creates the settings object of a product and keeps it saved.
    /// </summary>
    public static class ConfigCreator
    {
        /// <summary>
        /// Reads the saved settings of the given ConfigProps-derived type, or makes new ones when
        /// none are saved, and saves them again on every later change.
        /// </summary>
        public static IConfigProps CreateConfigProps(Type configPropsType)
        {
            IConfigStore configStore = new XMLConfigStore(configPropsType);

            IConfigProps configProps = (IConfigProps)configStore.Read();
            if (configProps == null)
            {
                Logger.Trace("ConfigCreator.CreateConfigProps: new {0}", configPropsType.Name);
                configProps = (IConfigProps)Activator.CreateInstance(configPropsType);
            }

            // Changes come from the UI, the backup engine and the licence thread; a failed save is
            // logged and the next change saves everything again.
            configProps.PropertyChanged += (o, e) =>
            {
                try
                {
                    configStore.Save(configProps);
                }
                catch (Exception ex)
                {
                    Logger.Error("ConfigCreator: saving {0} failed: {1}", e.PropertyName, ex.ToString());
                }
            };

            return configProps;
        }
    }
}
