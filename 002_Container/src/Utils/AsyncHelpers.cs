using System;
using System.Threading.Tasks;

namespace Utils
{
    /// <summary>
    /// Runs asynchronous work from a thread that must wait for its result.
    /// </summary>
    public static class AsyncHelpers
    {
        /// <summary>
        /// The work runs on the thread pool, so a caller's synchronization context cannot deadlock it.
        /// </summary>
        public static T RunSync<T>(Func<Task<T>> work)
        {
            return Task.Run(work).GetAwaiter().GetResult();
        }
    }
}
