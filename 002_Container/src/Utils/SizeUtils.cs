using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Utils
{
    /// <summary>
    /// Byte counts for display and the size of a folder tree.
    /// </summary>
    public static class SizeUtils
    {
        private static readonly string[] Suffixes = { "bytes", "KB", "MB", "GB", "TB", "PB", "EB" };

        /// <summary>
        /// For example 0 gives "0 bytes", 1536 gives "1.5 KB" and -2048 gives "-2 KB".
        /// </summary>
        public static string SizeSuffix(long value)
        {
            decimal size = Math.Abs((decimal)value);
            int suffixIndex = 0;
            while (size >= 1024 && suffixIndex < Suffixes.Length - 1)
            {
                size /= 1024;
                suffixIndex++;
            }

            return string.Format("{0}{1:0.#} {2}", value < 0 ? "-" : string.Empty, size, Suffixes[suffixIndex]);
        }

        /// <summary>
        /// Sums every file below the folder; a missing folder counts as 0.
        /// </summary>
        public static async Task<long> GetDirectorySizeAsync(string directory)
        {
            return await Task.Run(() =>
            {
                if (!Directory.Exists(directory))
                {
                    return 0L;
                }

                return new DirectoryInfo(directory).EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length);
            });
        }
    }
}
