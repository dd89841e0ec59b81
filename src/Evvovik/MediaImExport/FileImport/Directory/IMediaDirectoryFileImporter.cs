/*
 * Reads media info for a directory import from a stream provider and series paths, and returns it
 * together with an import data source.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using Evvovik.MediaImExport.GenericImExport;

namespace Evvovik.MediaImExport.FileImport.Directory
{
    public interface IMediaDirectoryFileImporter
    {
        Tuple<MediaInfo, ImportDataSource> GetMediaInfo(IStreamProvider streamProvider, SeriesPathsHolder seriesPathsHolder, ImportDataSource importDataSource);
    }
}
