/*
 * Turns an exception into a friendly message by asking an optional caller-supplied detector first,
 * then a built-in system detector, and walking down the inner-exception chain until some level is
 * recognized. TryTranslate is the public entry point and only wraps the recursive
 * TryGetKnownMessage with trace logging, returning whether a match was found anywhere in the
 * chain.
 */
using System;

namespace Container
{
    public class BackupExceptionTranslator
    {
        BackupExceptionDetector systemExceptionDetector = new SystemBackupExceptionDetector();
        BackupExceptionDetector customExceptionDetector = null;

        public BackupExceptionTranslator(BackupExceptionDetector customBackupExceptionDetector)
        {
            this.customExceptionDetector = customBackupExceptionDetector;
        }

        public bool TryTranslate(Exception ex, out string message)
        {
            Utils.Logger.Trace("BackupExceptionTranslator.TryTranslate: begin");

            message = string.Empty;
            bool knownException = TryGetKnownMessage(ex, out message);

            Utils.Logger.Trace("BackupExceptionTranslator.TryTranslate: end");

            return knownException;
        }

        bool TryGetKnownMessage(Exception ex, out string knownMessage)
        {
            bool isKnown = false;
            knownMessage = string.Empty;
            // A null custom detector is skipped; otherwise it takes priority, so the system
            // detector is consulted only when the custom one declines.
            if ((customExceptionDetector != null) && (customExceptionDetector.TryGetFriendlyMessage(ex, out knownMessage)))
            {
                isKnown = true;
                Utils.Logger.Trace("BackupExceptionTranslator.TryGetKnownMessage found known CUSTOM exception; known message: {0}", knownMessage);
            }
            else if (systemExceptionDetector.TryGetFriendlyMessage(ex, out knownMessage))
            {
                isKnown = true;
                Utils.Logger.Trace("BackupExceptionTranslator.TryGetKnownMessage found known SYSTEM exception; known message: {0}", knownMessage);
            }
            // Recursion into InnerException happens only when neither detector matched this level,
            // so an outer match hides inner ones; it stops at the innermost exception, whose
            // InnerException is null.
            if (!isKnown)
            {
                if (ex.InnerException != null)
                {
                    isKnown = TryGetKnownMessage(ex.InnerException, out knownMessage);
                }
            }
            return isKnown;
        }
    }
}
