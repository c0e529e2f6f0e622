/*
 * Stores the application name, header icon and system info that the feedback presenter reads. It
 * sends the typed details through a new MessageSender, together with the install id from the
 * system info's config.
 */
using System;
using System.Threading.Tasks;

namespace Container.HelpControl.Feedback
{
    public class SendFeedbackModel
    {
        private string AppName = null;
        private System.Drawing.Icon headerIcon = null;
        private SystemInfo systemInfo = null;

        public SendFeedbackModel(string appName, System.Drawing.Icon headerIcon, SystemInfo sysInfo)
        {
            this.AppName = appName;
            this.headerIcon = headerIcon;
            this.systemInfo = sysInfo;
        }

        public string GetAppName()
        {
            return AppName;
        }

        public System.Drawing.Icon GetIcon()
        {
            return this.headerIcon;
        }

        public async Task<Int32> SendFeedback(String details)
        {
            // A null systemInfo or Config throws here before anything is sent, and the presenter's
            // catch turns that into its failure message.
            return await new MessageSender().SendFeedback(AppName, details, systemInfo.Config.InstallId);
        }

        public string GetOnlineSendLink()
        {
            return systemInfo.GiveFeedbackLink;
        }
    }
}
