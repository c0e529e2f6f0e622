using System;

namespace Container.HelpControl.SupportTicket
{
    /// <summary>
    /// Like SendFeedbackPresenter: Send checks the fields and sends; after a success the next Send
    /// (button now reads "OK") closes the view.
    /// </summary>
    public class CreateSupportTicketPresenter
    {
        private CreateSupportTicketModel model = null;
        private ICreateSupportTicketView view = null;
        private Boolean ticketSent = false;

        public CreateSupportTicketPresenter(CreateSupportTicketModel model, ICreateSupportTicketView view)
        {
            this.model = model;
            this.view = view;

            this.view.SetHeaderIcon(model.GetIcon());
            this.view.Send += new Action(view_Send);
        }

        /// <summary>
        /// async void because it handles the view's event; failures from the send are caught below.
        /// </summary>
        private async void view_Send()
        {
            // A second Send after a success only closes the view, since the button now reads "OK".
            if (this.ticketSent)
            {
                this.view.CloseView();
                return;
            }

            String subject = this.view.GetSubject();
            String details = this.view.GetDetails();
            String name = this.view.GetName();
            String email = this.view.GetEmail();
            // Fields are checked in this order and only the first empty one is reported.
            // Whitespace-only text passes IsNullOrEmpty.
            if (String.IsNullOrEmpty(subject))
            {
                this.view.ShowValidationError("Please enter the subject.", "", "Information");
            }
            else if (String.IsNullOrEmpty(details))
            {
                this.view.ShowValidationError("Please describe your problem.", "", "Information");
            }
            else if (String.IsNullOrEmpty(name))
            {
                this.view.ShowValidationError("Please enter your name.", "", "Information");
            }
            else if (String.IsNullOrEmpty(email))
            {
                this.view.ShowValidationError("Please enter your e-mail.", "", "Information");
            }
            else
            {
                try
                {
                    this.view.StartSendingState();
                    await this.model.SendSupportTicket(subject, details, name, email);
                    // Before SuccessSend, which replaces the restored "Send" caption with "OK".
                    this.view.StopSendingState();
                    this.view.SuccessSend("Thank you! Your support ticket has been sent. We will answer you by e-mail.");
                    // Set only after both calls succeed. On failure it stays false, so a later
                    // Send sends again.
                    this.ticketSent = true;
                }
                catch (Exception ex)
                {
                    // The full exception is logged; the user sees only fixed text and the support
                    // link.
                    Utils.Logger.Error("CreateSupportTicketPresenter.view_Send: {0}", ex.ToString());
                    this.view.ShowFailureSend(
                        "Unable to send message.",
                        "Unfortunately, we are unable to send the support ticket at this moment. Please try again or contact us using our website: ",
                        this.model.GetOnlineSendLink(),
                        ". We are sorry for the inconvenience.",
                        "Information");
                    // The sending state is left after the failure message, so the user can press
                    // Send again to retry.
                    this.view.StopSendingState();
                }
            }
        }
    }
}
