using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Container.HelpControl.Feedback;
using Container.HelpControl.InputLicense;
using Container.HelpControl.SupportTicket;
using Utils;

namespace Container.HelpControl
{
    /// <summary>
    /// Fills the help view, opens the dialogs behind its buttons and shows licence changes,
    /// telling the user through the tray icon when the licence disallows backups.
    /// </summary>
    public class HelpPresenter
    {
        private HelpModel model = null;
        private IHelpView view = null;
        private MainForm mainForm = null;
        private NotifyIcon notifyIcon = null;
        private LicenseController licenseController = null;
        private SystemInfo sysInfo = null;
        /// <summary>
        /// The UI thread's context, captured at construction; the balloon is shown through it
        /// because licence changes arrive on the licence thread.
        /// </summary>
        private SynchronizationContext uiContext = null;

        public HelpPresenter(HelpModel model, IHelpView view, MainForm mainForm, NotifyIcon notifyIcon, LicenseController licenseController, SystemInfo sysInfo)
        {
            this.model = model;
            this.view = view;
            this.mainForm = mainForm;
            this.notifyIcon = notifyIcon;
            this.licenseController = licenseController;
            this.sysInfo = sysInfo;
            // Captured here, so the presenter must be built on the UI thread. Elsewhere Current is
            // null, and the balloon post in model_LicenseChanged would throw.
            this.uiContext = SynchronizationContext.Current;

            this.view.SetLogo(model.GetLogo());
            this.view.SetCopyrightText(sysInfo.CopyrightText);
            this.view.SetWebsiteLink(sysInfo.AboutWebsiteCaption);
            this.view.SetVersionText("Version " + model.GetVersion());
            // Placeholder until the first licence event replaces it.
            this.view.SetLicenseText("License: checking...");
            this.view.SetOnlineKBText("Online knowledge base");
            this.view.SetInputLicenseKeyButtonText("Enter license key...");

            this.view.CreateSupportTicket += new Action(view_CreateSupportTicket);
            this.view.ProvideFeedback += new Action(view_ProvideFeedback);
            this.view.InputLicense += new Action(view_InputLicense);
            this.view.CheckVersion += new Func<Task>(view_CheckVersion);
            this.view.OpenOnlineKB += () => WebLinksOpener.OpenLink(this.sysInfo.OnlineKBLink);
            this.view.OpenWebsiteLink += () => WebLinksOpener.OpenLink(this.sysInfo.AboutWebsiteLink);

            // Licence events raised before this subscription are not seen; the text then stays
            // "checking..." until the next one.
            this.model.LicenseChanged += new Action(model_LicenseChanged);
        }

        /// <summary>
        /// Runs on the licence thread; the view marshals its own updates.
        /// </summary>
        private void model_LicenseChanged()
        {
            if (this.model.IsLicenseValid)
            {
                this.view.SetLicenseText(string.Format("License: {0}, valid until {1}", this.model.LicenseType, this.model.LicenseExpireDateTime.ToShortDateString()));
            }
            else
            {
                this.view.SetLicenseText(string.Format("License: {0}, expired on {1}", this.model.LicenseType, this.model.LicenseExpireDateTime.ToShortDateString()));
                // The balloon is requested for 10000 ms. It shows on every invalid-licence event,
                // not just the first.
                this.uiContext.Post(o => this.notifyIcon.ShowBalloonTip(10000, this.sysInfo.BalloonTitle, this.sysInfo.LicenseExpiredActionMessage, ToolTipIcon.Warning), null);
            }
            // Runs for valid and invalid events alike, so the colour always matches the text just
            // set.
            this.view.SetLicenseValidity(this.model.IsLicenseValid);
        }

        private void view_ProvideFeedback()
        {
            using (SendFeedbackView feedbackView = new SendFeedbackView())
            {
                // The presenter is kept in no field. It lives as long as the view's event
                // references it, that is, until the using block disposes the dialog.
                new SendFeedbackPresenter(new SendFeedbackModel(this.sysInfo.MainFormText, this.mainForm.Icon, this.sysInfo), feedbackView);
                feedbackView.ShowView();
            }
        }

        private void view_CreateSupportTicket()
        {
            using (CreateSupportTicketView supportTicketView = new CreateSupportTicketView())
            {
                new CreateSupportTicketPresenter(new CreateSupportTicketModel(this.sysInfo.MainFormText, this.mainForm.Icon, this.sysInfo), supportTicketView);
                supportTicketView.ShowView();
            }
        }

        private void view_InputLicense()
        {
            using (InputLicenseView inputLicenseView = new InputLicenseView())
            {
                new InputLicensePresenter(this.licenseController, inputLicenseView);
                inputLicenseView.ShowView();
            }
        }

        /// <summary>
        /// The checker logs its own failures and then reports no new version.
        /// </summary>
        private async Task view_CheckVersion()
        {
            // Awaited from the UI click, so the code after it resumes on the UI thread and the
            // dialog below is created there.
            VersionCheckInfo versionCheckInfo = await this.model.CheckForNewVersionAsync();
            UpdateCheckView updateCheckView = null;
            if (versionCheckInfo.NewVersionAvailable)
            {
                updateCheckView = new UpdateCheckView(UpdateCheckViewWindowMode.NewVersionAvailable, this.sysInfo.MainFormText, versionCheckInfo.NewVersionName, this.sysInfo.UpdateVersionLink);
            }
            else
            {
                // This window needs no link; it shows the running version.
                updateCheckView = new UpdateCheckView(UpdateCheckViewWindowMode.NoNewVersion, this.sysInfo.MainFormText, this.model.GetVersion(), null);
            }
            using (updateCheckView)
            {
                // Modal to the main form. The view's button stays disabled until this returns.
                updateCheckView.ShowDialog(this.mainForm);
            }
        }
    }
}
