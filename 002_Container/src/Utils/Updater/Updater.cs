using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Utils.Updater
{
    /// <summary>
    /// Fetches a new version's files from its folder on the deploy server and starts its installer.
    /// </summary>
    public class Updater
    {
        /// <summary>
        /// The one updater of the program.
        /// </summary>
        public static readonly Updater Instance = new Updater();

        /// <summary>
        /// Downloads every file listed in <c>deployUrl/versionName/</c> into a temporary folder named
        /// after the application and version, then opens the installer (.exe or .msi); failures throw.
        /// </summary>
        public async Task Update(string appId, string deployUrl, string versionName)
        {
            var versionUri = new Uri(deployUrl.TrimEnd('/') + "/" + versionName + "/");
            Logger.Trace("Updater.Update: {0}", versionUri);

            string html = await Downloader.GetResponseFromServer((HttpWebRequest)WebRequest.Create(versionUri));
            // files only: folders end with "/", sorting links start with "?"
            var files = Regex.Matches(html, "<a href=\"(?<href>[^\"]*)\"")
                .Cast<Match>()
                .Select(m => m.Groups["href"].Value)
                .Where(href => href.Length > 0 && !href.EndsWith("/") && !href.StartsWith("?"))
                .Select(href => new Uri(versionUri, href))
                .ToList();

            string directory = Path.Combine(Path.GetTempPath(), appId + "_" + versionName);
            Directory.CreateDirectory(directory);

            var fileNames = new List<string>();
            foreach (var file in files)
            {
                string fileName = Path.Combine(directory, Path.GetFileName(Uri.UnescapeDataString(file.AbsolutePath)));
                Logger.Trace("Updater.Update: downloading {0} to {1}", file, fileName);
                using (var client = new WebClient())
                {
                    await client.DownloadFileTaskAsync(file, fileName);
                }
                fileNames.Add(fileName);
            }

            string installer = fileNames.FirstOrDefault(f => f.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".msi", StringComparison.OrdinalIgnoreCase));
            if (installer == null)
            {
                throw new InvalidOperationException("No installer found at " + versionUri);
            }

            Logger.Trace("Updater.Update: starting {0}", installer);
            WebLinksOpener.OpenLink(installer);
        }
    }
}
