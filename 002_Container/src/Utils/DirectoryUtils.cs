using System;
using System.IO;
using System.Threading.Tasks;

namespace Utils
{
    /// <summary>
    /// Path helpers for the backup engine.
    /// </summary>
    public static class DirectoryUtils
    {
        public static string NormalizePath(string path)
        {
            return Path.GetFullPath(path);
        }

        /// <summary>
        /// The part of fileName below basePath, for example "a/b.zip" for "/backup" and
        /// "/backup/a/b.zip"; a file outside basePath throws.
        /// </summary>
        public static string GetRelativeFileName(string basePath, string fileName)
        {
            string fullBasePath = NormalizePath(basePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullFileName = NormalizePath(fileName);
            if (!fullFileName.StartsWith(fullBasePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException(string.Format("{0} is not below {1}", fullFileName, fullBasePath));
            }

            return fullFileName.Substring(fullBasePath.Length);
        }

        /// <summary>
        /// Deletes the folder with its content; a failure is only logged.
        /// </summary>
        public static async Task DeleteDirectoryNoThrowAsync(string directory)
        {
            await Task.Run(() =>
            {
                try
                {
                    Directory.Delete(directory, true);
                }
                catch (Exception e)
                {
                    Logger.Warn("DirectoryUtils.DeleteDirectoryNoThrowAsync: can't delete {0}: {1}", directory, e.ToString());
                }
            });
        }
    }
}
