namespace Container.HelpControl
{
    /// <summary>
    /// Result of "Check version": either a new version with the link to get it, or that this
    /// version is the latest one.
    /// </summary>
    public class UpdateCheckView : MessageBox2
    {
        /// <summary>
        /// versionName is the new version for NewVersionAvailable, the running one for
        /// NoNewVersion; link is used only for NewVersionAvailable.
        /// </summary>
        public UpdateCheckView(UpdateCheckViewWindowMode mode, string appName, string versionName, string link)
        {
            this.Text = appName;
            if (mode == UpdateCheckViewWindowMode.NewVersionAvailable)
            {
                this.SetHeader(string.Format("A new version {0} is available.", versionName));
                this.AddText("You can download it here: ");
                this.SetLink(link);
            }
            else
            {
                this.SetHeader("You have the latest version.");
                this.AddText(string.Format("{0} {1} is the latest version.", appName, versionName));
            }
        }
    }
}
