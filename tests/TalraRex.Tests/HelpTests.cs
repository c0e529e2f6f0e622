using System;
using System.Drawing;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Container;
using Container.HelpControl;
using Container.HelpControl.Feedback;
using Container.HelpControl.InputLicense;
using Container.HelpControl.SupportTicket;
using Container.Services.Config;
using Xunit;

namespace TalraRex.Tests
{
    /// <summary>
    /// Jobs 4, 13 and 14: the licence key dialog, feedback and support tickets, each driven through
    /// its presenter and model as HelpPresenter joins them, with a fake view in place of the dialog.
    /// </summary>
    public class HelpTests
    {
        [Fact]
        public void LicenseDialogRefusesAKeyThatIsNotValid()
        {
            FakeInputLicenseView view = new FakeInputLicenseView();
            new InputLicensePresenter(new LicenseController(new SystemInfo { Config = new ConfigProps() }), view);

            view.PressOk();

            Assert.NotNull(view.Error);
            Assert.False(view.Closed);
        }

        [Fact]
        public void FeedbackWithoutTextIsRefused()
        {
            FakeFeedbackView view = new FakeFeedbackView { Details = string.Empty };
            new SendFeedbackPresenter(new SendFeedbackModel("TalraRex", null, new SystemInfo { Config = new ConfigProps() }), view);

            view.PressSend();

            Assert.Equal("Please enter your message.", view.ValidationHeader);
            Assert.False(view.SendingStarted);
        }

        [Fact]
        public async Task FeedbackThatCannotBeSentOffersTheFeedbackLink()
        {
            FakeFeedbackView view = new FakeFeedbackView { Details = "Works well." };
            new SendFeedbackPresenter(new SendFeedbackModel("TalraRex", null, new SystemInfo { Config = new ConfigProps(), GiveFeedbackLink = "feedback-link" }), view);

            Assert.Equal("feedback-link", await SendToClosedPort(view.PressSend, view.FailureLink.Task));
        }

        [Fact]
        public void SupportTicketWithoutEmailIsRefused()
        {
            FakeSupportTicketView view = new FakeSupportTicketView { Email = string.Empty };
            new CreateSupportTicketPresenter(new CreateSupportTicketModel("TalraRex", null, new SystemInfo { Config = new ConfigProps() }), view);

            view.PressSend();

            Assert.Equal("Please enter your e-mail.", view.ValidationHeader);
            Assert.False(view.SendingStarted);
        }

        [Fact]
        public async Task SupportTicketThatCannotBeSentOffersTheSupportLink()
        {
            FakeSupportTicketView view = new FakeSupportTicketView();
            new CreateSupportTicketPresenter(new CreateSupportTicketModel("TalraRex", null, new SystemInfo { Config = new ConfigProps(), ContactSupportLink = "support-link" }), view);

            Assert.Equal("support-link", await SendToClosedPort(view.PressSend, view.FailureLink.Task));
        }

        /// <summary>
        /// Points the sender at a local port nobody listens on, presses Send and waits for the
        /// failure message's link.
        /// </summary>
        private static async Task<string> SendToClosedPort(Action send, Task<string> failureLink)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            string uploadUrl = LogUploader.UploadUrl;
            LogUploader.UploadUrl = "http://localhost:" + port + "/xmlrpc.php";
            try
            {
                send();
                Assert.Same(failureLink, await Task.WhenAny(failureLink, Task.Delay(30000)));
                return failureLink.Result;
            }
            finally
            {
                LogUploader.UploadUrl = uploadUrl;
            }
        }

        private class FakeInputLicenseView : IInputLicenseView
        {
            public event Action KeyInserted;

            public string Key { get { return "not-a-key"; } }
            public string Error;
            public bool Closed;

            public void PressOk() { this.KeyInserted(); }
            public void ShowView() { }
            public void CloseView() { this.Closed = true; }
            public void ShowError(string message) { this.Error = message; }
            public void Dispose() { }
        }

        private class FakeFeedbackView : ISendFeedbackView
        {
            public event Action Send;

            public string Details;
            public string ValidationHeader;
            public bool SendingStarted;
            public TaskCompletionSource<string> FailureLink = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);

            public void PressSend() { this.Send(); }
            public string GetDetails() { return this.Details; }
            public void ShowValidationError(string headerText, string validationMessage, string validationCaption) { this.ValidationHeader = headerText; }
            public void SetFormHeaderText(string text) { }
            public void SetFeedbackLabelText(string text) { }
            public void ShowView() { }
            public void CloseView() { }
            public void SuccessSend(string message) { }
            public void SetHeaderIcon(Icon icon) { }
            public void ShowFailureSend(string headerText, string textBeforeLink, string onlineLink, string textAfterLink, string formCaption) { this.FailureLink.TrySetResult(onlineLink); }
            public void StartSendingState() { this.SendingStarted = true; }
            public void StopSendingState() { }
            public void Dispose() { }
        }

        private class FakeSupportTicketView : ICreateSupportTicketView
        {
            public event Action Send;

            public string Email = "user@example.org";
            public string ValidationHeader;
            public bool SendingStarted;
            public TaskCompletionSource<string> FailureLink = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);

            public void PressSend() { this.Send(); }
            public string GetSubject() { return "Backup fails"; }
            public string GetDetails() { return "It says the folder is missing."; }
            public string GetName() { return "User"; }
            public string GetEmail() { return this.Email; }
            public void SetHeaderIcon(Icon icon) { }
            public void ShowView() { }
            public void CloseView() { }
            public void SuccessSend(string message) { }
            public void ShowFailureSend(string headerText, string textBeforeLink, string onlineLink, string textAfterLink, string formCaption) { this.FailureLink.TrySetResult(onlineLink); }
            public void ShowValidationError(string headerText, string validationMessage, string validationCaption) { this.ValidationHeader = headerText; }
            public void StartSendingState() { this.SendingStarted = true; }
            public void StopSendingState() { }
            public void Dispose() { }
        }
    }
}
