using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;

namespace Container
{
    /// <summary>
    /// Friendly messages for the system exceptions a backup meets: no access, folder or file not
    /// found, disk full, no connection. Returns false with an empty message for the rest.
    /// </summary>
    public class SystemBackupExceptionDetector : BackupExceptionDetector
    {
        /// <summary>
        /// Win32 error codes in the low word of an IOException's HResult: ERROR_DISK_FULL and
        /// ERROR_HANDLE_DISK_FULL.
        /// </summary>
        private const int ErrorDiskFull = 0x70;
        private const int ErrorHandleDiskFull = 0x27;

        public override bool TryGetFriendlyMessage(Exception ex, out string friendlyMessage)
        {
            bool result = true;
            friendlyMessage = string.Empty;

            // The two not-found exceptions derive from IOException, so they are tested before the
            // disk-full check.
            if (ex is UnauthorizedAccessException)
            {
                friendlyMessage = "Access denied. Please check that you may write to the backup destination.";
            }
            else if (ex is DirectoryNotFoundException)
            {
                friendlyMessage = "A folder was not found. Please check that the backup destination exists.";
            }
            else if (ex is FileNotFoundException)
            {
                friendlyMessage = "A file was not found. Please check the backup destination.";
            }
            else if (ex is IOException && ((ex.HResult & 0xFFFF) == ErrorDiskFull || (ex.HResult & 0xFFFF) == ErrorHandleDiskFull))
            {
                friendlyMessage = "The disk is full. Please free some space on the backup destination.";
            }
            else if (ex is WebException || ex is SocketException || ex is HttpRequestException)
            {
                friendlyMessage = "No connection. Please check your Internet connection.";
            }
            else
            {
                result = false;
            }

            return result;
        }
    }
}
