/*
 * Pairs a full local source path with the destination path that CopyDirectory builds for it.
 */
namespace VelnoLin.Data.Services.Contracts.Base
{
    internal class FileCopyParameters
    {
        internal FileCopyParameters(string sourceFile, string destinationFile)
        {
            SourceFile = sourceFile;
            DestinationFile = destinationFile;
        }

        public string SourceFile { get; }

        public string DestinationFile { get; }
    }
}
