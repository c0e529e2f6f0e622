using System.IO.Compression;

namespace Utils
{
    /// <summary>
    /// Zips a folder's content, without the folder itself, into one file.
    /// </summary>
    public static class Archiver
    {
        public static void CreateZipFromDirectory(string directory, string zipFileName)
        {
            Logger.Trace("Archiver.CreateZipFromDirectory: {0} -> {1}", directory, zipFileName);
            ZipFile.CreateFromDirectory(directory, zipFileName);
        }
    }
}
