using System;
using System.Diagnostics;

namespace Utils
{
    /// <summary>
    /// Opens a web address or a file in the user's default program.
    /// </summary>
    public static class WebLinksOpener
    {
        /// <summary>
        /// On Windows the shell opens it; elsewhere Process.Start of an address fails, so the first
        /// xdg-open on PATH is started with it.
        /// </summary>
        public static void OpenLink(string link)
        {
            Logger.Trace("WebLinksOpener.OpenLink: {0}", link);
            if (Environment.OSVersion.Platform == PlatformID.Unix || Environment.OSVersion.Platform == PlatformID.MacOSX)
            {
                Process.Start(new ProcessStartInfo("xdg-open", "\"" + link + "\"") { UseShellExecute = false });
            }
            else
            {
                Process.Start(link);
            }
        }
    }
}
