namespace Container
{
	using System;
	using System.Windows.Forms;
	using Container.Views;
	using Utils;
	
	/// <summary>
	/// Form which can show custom message box
	/// </summary>
	public partial class MessageBox2 : CommonView
	{
		string link = string.Empty;
		
		public MessageBox2()
		{
			this.InitializeComponent();
			// An empty link area keeps the text added by AddText from acting as a link until
			// SetLink is called.
			this.messageLabel.LinkArea = new LinkArea(0, 0);
			// Hidden until it gets text: Mono's LinkLabel throws on every mouse move while its text
			// is empty, and the unhandled exception makes Mono call Application.Exit, which hides
			// the main form.
			this.messageLabel.Visible = false;
		}

		/// <summary>
		/// Sets the header.
		/// </summary>
		/// <param name="text">Text.</param>
		public void SetHeader(string text)
		{
			this.headerLabel.Text = text;
		}

		/// <summary>
		/// Adds the text.
		/// </summary>
		/// <param name="text">Text.</param>
		public void AddText(string text)
		{
			this.messageLabel.Text += text;
			this.messageLabel.Visible = this.messageLabel.Text.Length > 0;
		}

		/// <summary>
		/// Sets the link.
		/// </summary>
		/// <param name="link">Link.</param>
		public void SetLink(string link)
		{
			// The link range starts at the current text length, so SetLink must follow AddText.
			// For example, "See " (4 chars) followed by a 10-char link gives LinkArea(4, 10). Only
			// the last link is kept for clicking.
			this.messageLabel.LinkArea = new LinkArea(this.messageLabel.Text.Length, link.Length);
			this.messageLabel.Text += link;
			this.messageLabel.Visible = this.messageLabel.Text.Length > 0;
			this.link = link;
		}

		/// <summary>
		/// Shows a modal box with a header and a text.
		/// </summary>
		public static void ShowMessage(string headerText, string text, string caption)
		{
			using (MessageBox2 msBox = new MessageBox2())
			{
				msBox.SetHeader(headerText);
				msBox.AddText(text);
				msBox.Text = caption;
				msBox.ShowDialog();
			}
		}

		/// <summary>
		/// Shows a modal box with a header and a text around a link.
		/// </summary>
		public static void ShowMessageWithLink(string headerText, string textBeforeLink, string link, string textAfterLink, string caption)
		{
			using (MessageBox2 msBox = new MessageBox2())
			{
				msBox.SetHeader(headerText);
				msBox.Text = caption;
				msBox.AddText(textBeforeLink);
				msBox.SetLink(link);
				msBox.AddText(textAfterLink);
				msBox.ShowDialog();
			}
		}

		/// <summary>
		/// Handles ok button click
		/// </summary>
		/// <param name="sender">Object, which raised an event.</param>
		/// <param name="e">Event arguments.</param>
		void okButton_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Handles message label link clicking.
		/// </summary>
		/// <param name="sender">Object, which raised an event.</param>
		/// <param name="e">Event arguments.</param>
		void messageLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			Utils.WebLinksOpener.OpenLink(this.link);
		}
	}
}
