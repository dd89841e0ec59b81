using System.Collections.Generic;
using System.IO;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;

namespace Evvovik.Business.Import.Utils
{
    /// <summary>
    /// Provides the content of a file, opened for reading each time it is asked for.
    /// </summary>
    public class FileStreamProvider : IStreamProvider
    {
        public FileStreamProvider(string filepath)
        {
            Filepath = filepath;
        }

        public string Filepath { get; }

        public Stream ProvideStream()
        {
            return new FileStream(Filepath, FileMode.Open, FileAccess.Read, FileShare.Read);
        }
    }

    public static class StreamProviderExtensions
    {
        public static IEnumerable<IStreamProvider> BuildStreamProviders(this IEnumerable<string> files)
        {
            return files.Select(file => new FileStreamProvider(file));
        }
    }
}
