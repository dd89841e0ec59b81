using System.IO;
using System.Linq;
using System.Web;
/// <summary>
/// Converts the storage directories into a viewmodel for exposure.
/// </summary>
namespace Evvovik.Api.AppServices.V3.PrivateStorage
{
    /// <summary>
    /// Builds a recursive listing of a private store directory, with download URLs built from the
    /// base address.
    /// </summary>
    internal class DirectoryListConverter
    {
        private readonly DirectoryInfo _directoryInfo;
        private readonly string _baseAddress;

        /// <summary>
        /// Initializes the <see cref="DirectoryListConverter"/>.
        /// </summary>
        /// <param name="directoryInfo">The input directory.</param>
        /// <param name="baseAddress">The base address to the storage directory.</param>
        public DirectoryListConverter(DirectoryInfo directoryInfo, string baseAddress)
        {
            _directoryInfo = directoryInfo;
            _baseAddress = baseAddress;
        }

        public Types.PrivateStorage.DirectoryList ToDirectoryList()
        {
            // The root is listed with an empty name, so child paths start with "/" (for example
            // "/a/b").
            return ToDirectoryList(_directoryInfo, string.Empty);
        }

        /// <summary>
        /// Converts the input directory into a directory listing format.
        /// </summary>
        /// <param name="directoryInfo">The input directory.</param>
        /// <param name="relativePath">The current relative path.</param>
        /// <param name="depth">Indicates the recursion depth. This should never exceed 7 since our directory depth should not go beyond 2 at all.</param>
        Types.PrivateStorage.DirectoryList ToDirectoryList(DirectoryInfo directoryInfo, string relativePath, int depth = 0)
        {
            // Bounds the recursion so that deep or cyclic directory structures cannot recurse
            // without end.
            const int maxDepth = 7;

            if (depth > maxDepth)
            {
                // Beyond the limit an empty listing is returned, with a null name and no children,
                // instead of an error.
                return new Types.PrivateStorage.DirectoryList();
            }

            return new Types.PrivateStorage.DirectoryList
            {
                Name = relativePath,
                Directories = directoryInfo
                    .GetDirectories()
                    .Select(it => ToDirectoryList(it, relativePath + "/" + it.Name, depth + 1))
                    .ToArray(),
                Files = directoryInfo
                    .GetFiles("*.*", SearchOption.TopDirectoryOnly)
                    .Select(it => ToFileInfo(it, relativePath))
                    .ToArray(),
            };
        }

        Types.PrivateStorage.FileInfo ToFileInfo(FileInfo that, string relativePath)
        {
            return new Types.PrivateStorage.FileInfo
            {
                CreationTime = that.CreationTime,
                Name = that.Name,
                SizeInBytes = that.Length,
                GetUrl = _baseAddress + string.Join("/", relativePath.Split('/').Select(s => System.Uri.EscapeDataString(s))) + "/" + System.Uri.EscapeDataString(that.Name),
            };
        }
    }
}
