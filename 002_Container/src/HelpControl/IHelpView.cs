/*
 * Contract for the help page. Six events report the user's actions: support ticket, feedback,
 * licence entry, version check, knowledge base and website. The setters fill in its texts, logo
 * and licence validity. CheckVersion returns a Task, so whoever raises it can await the check.
 */
using Container.Presenters.Interfaces;
using Container.StaticData;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Utils;

namespace Container.HelpControl
{
    public interface IHelpView
    {
        event Action CreateSupportTicket;
        event Action ProvideFeedback;
        event Action InputLicense;
        event Func<Task> CheckVersion;
        event Action OpenOnlineKB;
        event Action OpenWebsiteLink;

        void SetCopyrightText(string appName);
        void SetWebsiteLink(string text);
        void SetVersionText(string text);
        void SetLicenseText(string text);
        void SetOnlineKBText(string text);
        void SetLicenseValidity(bool isValid);
        void SetLogo(Bitmap bitmap);
        void SetInputLicenseKeyButtonText(string text);
    }
}
