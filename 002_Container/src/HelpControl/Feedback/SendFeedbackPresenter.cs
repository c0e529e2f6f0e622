/*
 * Connects a feedback view to its model. The constructor fills the view's title, label and icon
 * from the model and subscribes to the view's Send event. Each Send either checks and sends the
 * typed text or, once a send has succeeded, closes the view, so the same button first sends and
 * then acts as OK.
 */
using System;


namespace Container.HelpControl.Feedback
{
    public class SendFeedbackPresenter
    {
        private SendFeedbackModel model = null;
        private ISendFeedbackView view = null;
        /// <summary>
        /// Set only after a successful send; from then on the next Send closes the view instead of
        /// sending again.
        /// </summary>
        private Boolean feedbackSent = false;

        public SendFeedbackPresenter(SendFeedbackModel model, ISendFeedbackView view)
        {
            this.model = model;
            this.view = view;

            this.view.SetFormHeaderText("Leave feedback about " + model.GetAppName());
            this.view.SetFeedbackLabelText("What feedback do you have for us?");
            this.view.SetHeaderIcon(model.GetIcon());
            this.view.Send += new Action(view_Send);
        }

        private async void view_Send()
        {
            if(!feedbackSent)
            {
                String details = view.GetDetails();
                // Empty text shows a validation message and sends nothing; text of only spaces is
                // not empty and is sent.
                if (!String.IsNullOrEmpty(details))
                {
                    try
                    {
                        view.StartSendingState();
                        await model.SendFeedback(details);
                        // Stopping the sending state before SuccessSend matters, since
                        // StopSendingState restores the saved Send caption and would overwrite the
                        // OK caption that SuccessSend sets.
                        view.StopSendingState();
                        view.SuccessSend("Thank you! We appreciate you taking time to send us your thoughts on " + model.GetAppName() + ".");
                        feedbackSent = true;
                    }
                    catch (Exception ex)
                    {
                        Utils.Logger.Error("SendFeedbackPresenter.view_Send: {0}", ex.ToString());
                        view.ShowFailureSend(
                            "Unable to send message.",
                            "Unfortunately, we are unable to send the message at this moment. Please try again or send your message using our website: ",
                            model.GetOnlineSendLink(),
                            ". We are sorry for the inconvenience.",
                            "Information" 
                        );
                        // Failure leaves feedbackSent false, so pressing Send again retries with
                        // the same text.
                        view.StopSendingState();
                    }
                }
                else
                {
                    view.ShowValidationError("Please enter your message.", "", "Information");
                }
            }
            else
            {
                view.CloseView();
            }
        }

    }
}
