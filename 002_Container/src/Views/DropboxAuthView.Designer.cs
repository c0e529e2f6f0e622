using Container.StaticData;
using System;
using System.IO;
using System.Windows.Forms;
using Container.Views.Interfaces;
using Dropbox.Api;
using Utils;

namespace Container.Views
{
    public class DropboxAuthView : CommonView, IDropboxAuthView
    {
        private string apiKey = string.Empty;
        private string RedirectUri = "https://www.dropbox.com/1/oauth2/redirect_receiver";
        private string AboutBlank = "about:blank";
        private Button okButton;
        private WebBrowser webBrowser;
        private Button cancelButton;
        private string accessToken = string.Empty;
        private IStaticData staticData = null;
        private string welcomeMessageFileName = string.Empty;
        private WebBrowserNavigatedEventHandler navigatedHandler = null;

        public event Action<String> AuthCompleted;

        protected override bool Initialized { get; set; }

        private void InitializeComponent()
        {
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.webBrowser = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.Location = new System.Drawing.Point(523, 659);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 0;
            this.cancelButton.Text = "button1";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(442, 659);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "button1";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // webBrowser
            // 
            this.webBrowser.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.webBrowser.Location = new System.Drawing.Point(3, 3);
            this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser.Name = "webBrowser";
            this.webBrowser.Size = new System.Drawing.Size(595, 650);
            this.webBrowser.TabIndex = 2;
            // 
            // DropboxAuthView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(609, 689);
            this.Controls.Add(this.webBrowser);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Name = "DropboxAuthView";
            this.ResumeLayout(false);
        }

        public void Initialize(object parent, IStaticData staticData)
        {
            InitializeComponent();
            base.Initialize(staticData.Texts.ConnectToDropboxHeaderForm, parent);
            okButton.Text = staticData.Texts.OKButton;
            cancelButton.Text = staticData.Texts.CancelButton;
            this.cancelButton.Click += (o, e) =>
            {
                this.Close();
                this.webBrowser.Navigate(AboutBlank);
                AuthCompleted?.Invoke(string.Empty);
            };

            this.okButton.Click += (o, e) =>
            {
                this.Close();
                this.webBrowser.Navigate(AboutBlank);
                AuthCompleted?.Invoke(accessToken);
            };

            this.staticData = staticData;
            this.apiKey = this.staticData.DropboxApiKey;
            welcomeMessageFileName = Path.Combine(staticData.PrepareTemporaryDirectory(), "welcome.html");
            File.WriteAllText(welcomeMessageFileName, staticData.Texts.ConnectedToDropboxSuccess);
            Initialized = true;

        }

        public override void ShowView(bool isDialog = true)
        {
            this.okButton.Enabled = false;
            accessToken = string.Empty;
            string oauth2State = Guid.NewGuid().ToString("N");

            var authorizeUri = DropboxOAuth2Helper.GetAuthorizeUri(OAuthResponseType.Token,
                this.apiKey, RedirectUri, oauth2State, forceReapprove: true, disableSignup: false);

            // The handler of the previous show is removed, so only this show's state is checked.
            this.webBrowser.Navigated -= this.navigatedHandler;
            this.navigatedHandler = (o, args) =>
            {
                var url = args.Url.ToString();
                if (!url.StartsWith(RedirectUri, StringComparison.OrdinalIgnoreCase))
                {
                    Logger.Trace("DropboxAuthView.ShowView: Navigated: url: {0}", url);
                    return;
                }
                try
                {
                    var result = DropboxOAuth2Helper.ParseTokenFragment(args.Url);
                    if (result.State != oauth2State)
                    {
                        Logger.Trace("DropboxAuthView.ShowView: OAuth2Response.State: {0}", result.State);
                        return;
                    }
                    accessToken = result.AccessToken;
                    this.okButton.Enabled = true;
                    Logger.Trace("DropboxAuthView.ShowView: got access token, navigating to welcome screen");
                    this.webBrowser.Navigate(this.welcomeMessageFileName);
                }
                catch (Exception e)
                {
                    Logger.Error("DropboxAuthView.ShowView: exception: {0}", e.ToString());
                }
            };
            this.webBrowser.Navigated += this.navigatedHandler;

            Logger.Trace("DropboxAuthView.ShowView: navigate to authorize url: {0}", authorizeUri);
            this.webBrowser.Navigate(authorizeUri);

            base.ShowView(isDialog);
        }
    }
}
