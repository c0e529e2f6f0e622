using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace Utils.Updater
{
    /// <summary>
    /// Reads answers of the deploy server.
    /// </summary>
    public static class Downloader
    {
        /// <summary>
        /// Sends the request and returns the answer's body as text; a failed request throws.
        /// </summary>
        public static async Task<string> GetResponseFromServer(HttpWebRequest request)
        {
            using (var response = await request.GetResponseAsync())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return await reader.ReadToEndAsync();
            }
        }
    }
}
