using System;
using System.Threading.Tasks;
using Container.HelpControl.Feedback;

namespace Container.HelpControl.SupportTicket
{
    /// <summary>
    /// Thin holder the presenter reads the app name, icon and fallback link from.
    /// </summary>
    public class CreateSupportTicketModel
    {
        private string appName = null;
        private System.Drawing.Icon headerIcon = null;
        private SystemInfo systemInfo = null;

        public CreateSupportTicketModel(string appName, System.Drawing.Icon headerIcon, SystemInfo sysInfo)
        {
            this.appName = appName;
            this.headerIcon = headerIcon;
            this.systemInfo = sysInfo;
        }

        public string GetAppName()
        {
            return this.appName;
        }

        public System.Drawing.Icon GetIcon()
        {
            return this.headerIcon;
        }

        /// <summary>
        /// Sent with the install id; exceptions reach the presenter, which offers the support link.
        /// </summary>
        public async Task<Int32> SendSupportTicket(string subject, string details, string name, string email)
        {
            return await new MessageSender().SendSupportTicket(this.appName, subject, details, name, email, this.systemInfo.Config.InstallId);
        }

        public string GetOnlineSendLink()
        {
            return this.systemInfo.ContactSupportLink;
        }
    }
}
