/*
 * Extends a stream provider with the series paths of a directory import.
 */
using System.IO;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;

namespace Evvovik.MediaImExport.FileImport.Directory
{
    public interface IDirectoryStreamProvider : IStreamProvider
    {
        SeriesPathsHolder SeriesPathsHolder { get; }
    }
}
