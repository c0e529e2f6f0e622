/*
 * Licence-key dialog: KeyInserted announces a key, which is read through Key, and ShowError shows
 * a message.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Container.HelpControl.InputLicense
{
    interface IInputLicenseView : IDisposable
    {
        event Action KeyInserted;

        string Key { get; }

        void ShowView();
        void CloseView();
        void ShowError(string message);
    }
}
