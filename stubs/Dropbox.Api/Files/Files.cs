// Stand-in for the Dropbox.Api package's file calls (namespace Dropbox.Api.Files), written from
// what Container's DropboxBackupDestination calls. The storage service is a plain folder named by
// the DROPBOX_STANDIN_DIR environment variable: the account's file "/a/b.zip" is <folder>/a/b.zip.
// Like the service it refuses an empty token, an Add over an existing file and a delete of what is
// not there, with an ApiException.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Dropbox.Api.Files
{
    /// <summary>
    /// How an upload treats a file already at its path.
    /// </summary>
    public abstract class WriteMode
    {
        /// <summary>
        /// Refuses to replace an existing file.
        /// </summary>
        public class Add : WriteMode
        {
            public static readonly Add Instance = new Add();
        }

        /// <summary>
        /// Replaces an existing file.
        /// </summary>
        public class Overwrite : WriteMode
        {
            public static readonly Overwrite Instance = new Overwrite();
        }
    }

    /// <summary>
    /// Where an upload goes and how.
    /// </summary>
    public class CommitInfo
    {
        public CommitInfo(string path, WriteMode mode)
        {
            this.Path = path;
            this.Mode = mode;
        }

        public string Path { get; private set; }

        public WriteMode Mode { get; private set; }
    }

    /// <summary>
    /// Uploads, deletes and creates folders in the stand-in folder.
    /// </summary>
    public class FilesService
    {
        private string accessToken = string.Empty;

        public FilesService(string accessToken)
        {
            this.accessToken = accessToken;
        }

        /// <summary>
        /// Stores the stream's bytes at commitInfo.Path, creating its parent folders.
        /// </summary>
        public async Task UploadAsync(CommitInfo commitInfo, Stream body)
        {
            string fileName = this.GetLocalName(commitInfo.Path);
            if (commitInfo.Mode is WriteMode.Add && (File.Exists(fileName) || Directory.Exists(fileName)))
            {
                throw new ApiException("path/conflict/file/: " + commitInfo.Path);
            }

            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            using (var file = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                await body.CopyToAsync(file);
            }
        }

        /// <summary>
        /// Deletes a file, or a folder with all it holds.
        /// </summary>
        public async Task DeleteAsync(string path)
        {
            string fileName = this.GetLocalName(path);
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
            else if (Directory.Exists(fileName))
            {
                Directory.Delete(fileName, true);
            }
            else
            {
                throw new ApiException("path_lookup/not_found/: " + path);
            }
        }

        public async Task CreateFolderAsync(string path)
        {
            Directory.CreateDirectory(this.GetLocalName(path));
        }

        /// <summary>
        /// Checks the token and maps a Dropbox path ("/a/b.zip") into the stand-in folder.
        /// </summary>
        private string GetLocalName(string path)
        {
            if (string.IsNullOrEmpty(this.accessToken))
            {
                throw new ApiException("invalid_access_token/");
            }

            string root = Environment.GetEnvironmentVariable("DROPBOX_STANDIN_DIR");
            if (string.IsNullOrEmpty(root))
            {
                throw new InvalidOperationException("DROPBOX_STANDIN_DIR is not set");
            }

            return Path.Combine(root, path.TrimStart('/').Replace('/', Path.DirectorySeparatorChar));
        }
    }
}
