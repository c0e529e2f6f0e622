/*
 * Checks that a backup destination can be written to and cleaned up by running a small test file
 * through it. A scratch file is written under the temporary directory, then sent to the
 * destination as a create, then an update, then a remove, and finally the destination's top test
 * folder is removed. The steps run in that order and stop at the first one that throws. Any
 * exception makes the result false and is logged rather than passed on.
 */
using System;
using System.Threading.Tasks;
using Container.Services.BackupEngine.BackupDestinations;
using System.IO;
using Utils;

namespace Container.Services.BackupEngine
{
    public class AccessibilityTester
    {
        /// <summary>
        /// Base folder for the local scratch file. If it is null, Path.Combine throws
        /// ArgumentNullException, which the catch turns into a false result.
        /// </summary>
        private string temporaryDirectory = null;

        public AccessibilityTester(string temporaryDirectory)
        {
            this.temporaryDirectory = temporaryDirectory;
        }
        
        public async Task<bool> IsDestinationAccessible(IBackupDestination backupDestination)
        {
            Logger.Trace("AccessibilityTester.IsDestinationAccessible: checking {0}", backupDestination.ToString());
            bool result = false;
            try
            {
                // The local file sits at temporaryDirectory/test1/test2/test.dat, matching the
                // remote relative path built below. The remote path always uses forward slashes,
                // whatever the local separator is.
                string localFileName = Path.Combine(temporaryDirectory, "test1", "test2", "test.dat");
                string rootDirectory = "test1";
                string relativeRemoteFileName = rootDirectory + "/test2/test.dat";

                // CreateDirectory makes both nested folders and does nothing if they already
                // exist. WriteAllText replaces any file left by an earlier failed run.
                Directory.CreateDirectory(Path.GetDirectoryName(localFileName));
                File.WriteAllText(localFileName, "test");

                Logger.Trace("AccessibilityTester.IsDestinationAccessible: performing create directories and files");
                // Create and then Update both send the same local file, so each operation is
                // tried. Remove has to come after them, because it deletes what they wrote.
                await backupDestination.PerformFileOperationAsync(localFileName, relativeRemoteFileName, DataSyncFileOperation.Create);

                Logger.Trace("AccessibilityTester.IsDestinationAccessible: performing update directories and files");
                await backupDestination.PerformFileOperationAsync(localFileName, relativeRemoteFileName, DataSyncFileOperation.Update);

                Logger.Trace("AccessibilityTester.IsDestinationAccessible: performing file delete");
                await backupDestination.PerformFileOperationAsync(localFileName, relativeRemoteFileName, DataSyncFileOperation.Remove);

                Logger.Trace("AccessibilityTester.IsDestinationAccessible: performing folder delete");
                // Removes the remote top folder named by rootDirectory, which Create brought into
                // being for the file's path.
                await backupDestination.PerformFolderOperationAsync(rootDirectory, DataSyncFolderOperation.Remove);

                // Reached only when every remote step succeeded; after a failure the local file
                // stays until a later run overwrites it.
                File.Delete(localFileName);

                result = true;
            }
            catch (Exception ex)
            {
                Logger.Warn("AccessibilityTester.IsDestinationAccessible: exception {0}", ex.ToString());
            }
            Logger.Trace("AccessibilityTester.IsDestinationAccessible: result {0}", result);
            return result;
        }

    }
}
