using System;
using System.Threading.Tasks;
using Utils;

namespace Container.HelpControl.Feedback
{
    /// <summary>
    /// Sends feedback and support tickets as posts to the maker's XML-RPC endpoint, with the log
    /// uploader's address and login; returns the id of the post made, throws on failure.
    /// </summary>
    public class MessageSender
    {
        public Task<int> SendFeedback(string appName, string details, string installId)
        {
            return this.Send(appName + " feedback",
                "Install id: " + installId + Environment.NewLine + Environment.NewLine + details);
        }

        public Task<int> SendSupportTicket(string appName, string subject, string details, string name, string email, string installId)
        {
            return this.Send(appName + " support ticket: " + subject,
                "Name: " + name + Environment.NewLine + "E-mail: " + email + Environment.NewLine + "Install id: " + installId + Environment.NewLine + Environment.NewLine + details);
        }

        private Task<int> Send(string title, string body)
        {
            return Task.Run(() =>
            {
                using (var wpWrapper = new JoeBlogs.WordPressWrapper(LogUploader.UploadUrl, LogUploader.Login, LogUploader.Password))
                {
                    int id = wpWrapper.NewPost(new JoeBlogs.Post { Title = title, Body = body });
                    Logger.Trace("MessageSender.Send: sent \"{0}\" as post {1}", title, id);
                    return id;
                }
            });
        }
    }
}
