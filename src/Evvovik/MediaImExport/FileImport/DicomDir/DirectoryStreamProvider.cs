/*
 * Opens a new read-only file stream per ProvideStream call and carries along the series path
 * lookup for the same import.
 */
namespace Evvovik.MediaImExport.FileImport.DicomDir
{
    using System.IO;
    using Directory;

    public class DirectoryStreamProvider : IDirectoryStreamProvider
    {
        public DirectoryStreamProvider(string filepath, SeriesPathsHolder seriesPathsHolder)
        {
            Filepath = filepath;
            SeriesPathsHolder = seriesPathsHolder;
        }

        public string Filepath { get; }

        /// <inheritdoc />
        public Stream ProvideStream()
        {
            // The stream is not kept here, so disposing it falls to the caller.
            return File.OpenRead(Filepath);
        }

        public SeriesPathsHolder SeriesPathsHolder { get; }
    }
}
