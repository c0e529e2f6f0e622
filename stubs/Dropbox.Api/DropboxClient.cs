// Stand-in for the Dropbox.Api package's client (DropboxClient) and its API error, written from
// what Container's DropboxBackupDestination calls. It talks to no service: the account's files
// live in the folder named by the DROPBOX_STANDIN_DIR environment variable (see Files/Files.cs).
using System;
using Dropbox.Api.Files;

namespace Dropbox.Api
{
    /// <summary>
    /// A client for one account, known by its access token.
    /// </summary>
    public class DropboxClient : IDisposable
    {
        public DropboxClient(string accessToken)
        {
            this.Files = new FilesService(accessToken);
        }

        /// <summary>
        /// The account's files.
        /// </summary>
        public FilesService Files { get; private set; }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The error the service answers with: a refused token, a path conflict, a path not found.
    /// </summary>
    public class ApiException : Exception
    {
        public ApiException(string message)
            : base(message)
        {
        }
    }
}
