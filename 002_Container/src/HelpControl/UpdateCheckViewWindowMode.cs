/*
 * Two states of the update-check window: newer version available, or none.
 */
using Container.Presenters.Interfaces;
using Container.StaticData;
using System.ComponentModel;
using System.Windows.Forms;

namespace Container.HelpControl
{
    public enum UpdateCheckViewWindowMode { NewVersionAvailable, NoNewVersion };
}
