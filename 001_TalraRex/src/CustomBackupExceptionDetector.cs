/*
 * Turns NoBrowserInputException into a prompt to enter credentials in the opened web page; any
 * other exception yields false and an empty message.
 */
using Container;
using System;

namespace TalraRex
{
    class CustomBackupExceptionDetector : BackupExceptionDetector
    {
        public override bool TryGetFriendlyMessage(Exception ex, out string message)
        {
            bool result = true;
            message = string.Empty;
            if (ex is NoBrowserInputException)
                message = "Please input your credentials on opened web page.";
            else
                result = false;
            return result;
        }
    }
}
