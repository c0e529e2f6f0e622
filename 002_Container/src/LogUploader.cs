/*
 * Zips the application's log directory and uploads the archive through the JoeBlogs wrapper,
 * subject to two size caps. Upload deletes any old archive and measures the directory. If the
 * directory is under 100 MB, it zips it under the logger's lock on a pool thread, uploads the
 * archive only if that is under 10 MB, and then deletes it. Failures inside the main block are
 * logged, not rethrown.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using Utils;

namespace Container
{
    class LogUploader
    {
        /// <summary>
        /// Uploads logs to the statistic server
        /// </summary>
        static long logDirectoryLimitBytes = 100 * 1024 * 1024; // default
        static long uploadLimitBytes = 10 * 1024 * 1024; // default
        /// <summary>
        /// The LOG_UPLOAD_URL environment variable, read once at type initialization, overrides the
        /// built-in endpoint.
        /// </summary>
        internal static string UploadUrl = Environment.GetEnvironmentVariable("LOG_UPLOAD_URL") ?? "https://www.stat.obladex.example/xmlrpc.php";
        internal static string Login = "Admin";
        internal static string Password = "<upload-password>";

        public static async Task Upload(string installId)
        {
            Logger.Trace("Log begin");
            string logDirectoryPath = Logger.GetFullLogDirectoryName();
            // The archive sits beside the directory, so Logs becomes Logs.zip and the archive is
            // never packed into itself.
            string destinationZipDirectory = logDirectoryPath + ".zip";

            try
            {
                // File.Delete ignores a missing file. A stale archive must be removed because
                // ZipFile.CreateFromDirectory throws when the destination already exists.
                File.Delete(destinationZipDirectory);
                long logDirectorySize = await SizeUtils.GetDirectorySizeAsync(logDirectoryPath);

                if (logDirectorySize < logDirectoryLimitBytes)
                {
                    await Task.Run(() =>
                    {
                        // Holding Logger.LockObject serializes the zip with any logger code that
                        // takes the same lock, and Task.Run keeps the blocking work off the
                        // caller's thread.
                        lock (Logger.LockObject)
                        {
                            ZipFile.CreateFromDirectory(logDirectoryPath, destinationZipDirectory);
                        }
                    });
                    long zippedDirectorySize = new System.IO.FileInfo(destinationZipDirectory).Length;
                    if (zippedDirectorySize < uploadLimitBytes)
                    {
                        using (var wpWrapper = new JoeBlogs.WordPressWrapper(UploadUrl, Login, Password))
                        {
                            // A fresh GUID replaces a null or empty install ID. The server file
                            // name then joins the executable name, the ID and the local time as
                            // yyyyMMddTHHmmss, for example MyApp_id_timestamp.zip.
                            string installID = Guid.NewGuid().ToString();
                            if (!string.IsNullOrEmpty(installId))
                            {
                                installID = installId;
                            }

                            // create file name
                            string serverFileName = string.Format("{2}_{0}_{1}.zip",
                                installID,
                                DateTime.Now.ToString("yyyyMMddTHHmmss"),
                                Path.GetFileNameWithoutExtension(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName));

                            // upload
                            await Task.Run(() =>
                            {
                                // The whole archive is read into memory, which the 10 MB check
                                // above bounds; Overwrite asks the server to replace any file with
                                // the same name.
                                byte[] bits = File.ReadAllBytes(destinationZipDirectory);
                                JoeBlogs.Data data = new JoeBlogs.Data
                                {
                                    Bits = bits,
                                    Name = serverFileName,
                                    Overwrite = true,
                                    Type = "application/zip"
                                };
                                wpWrapper.UploadFile(data);
                            });
                        }
                    }
                    else
                    {
                        Logger.Error("Log: zipped directory size is {0}, so skip", SizeUtils.SizeSuffix(zippedDirectorySize));
                    }
                    // Runs whether or not the upload happened. An exception after zipping skips
                    // it, and the next Upload call deletes the leftover archive first.
                    File.Delete(destinationZipDirectory);
                }
                else
                {
                    Logger.Error("Log: log directory size is {0}, so skip", SizeUtils.SizeSuffix(logDirectorySize));
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
            Logger.Trace("Log end");
        }
    }
}
