/*
 * Expands a DICOMDIR file into several media sources. The file is opened by its path and refused
 * with null unless it is a DICOMDIR. Its records are grouped by series into a SeriesPathsHolder
 * rooted at the file's folder. Each representative path the reader reports becomes a stream
 * provider that shares that holder, and all of these providers go, together with the injected
 * compatible importers, into one MultiMediaInfoSource.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DicomFileWrapper;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Tools.MediaFileIO;
using Evvovik.MediaImExport.FileImport.Directory;
using SeriesPathsHolder = Evvovik.MediaImExport.FileImport.Directory.SeriesPathsHolder;

namespace Evvovik.MediaImExport.FileImport
{
    public class DicomDirFileImporter : IMediaFileImporter
    {
        /// <summary>
        /// Handed unchanged to every MultiMediaInfoSource this importer builds.
        /// </summary>
        private readonly IList<Directory.IMediaDirectoryFileImporter> _dicomDirCompatibleImporters;

        public DicomDirFileImporter(Directory.IMediaDirectoryFileImporter[] dicomDirCompatibleImporters)
        {
            _dicomDirCompatibleImporters = dicomDirCompatibleImporters;
        }

        public List<string> GetSupportedFileExtensions()
        {
            return new List<string>
            {
                "DICOMDIR"
            };
        }

        public IMediaInfoSource GatherMedia(IStreamProvider streamProvider)
        {
            // The reader lists a DICOMDIR's records only when it was opened on the file's path, so
            // it is opened on the path the stream provider names rather than on its stream.
            using (var dicomReader = new DicomReader(streamProvider.Filepath))
            {
                if (!dicomReader.IsDicomDir())
                {
                    return null;
                }

                string pathPrefix = Path.GetDirectoryName(streamProvider.Filepath);
                var mediaDirectoryImport = new SeriesPathsHolder(pathPrefix);
                // The directory's records in their order, grouped by the series that holds them;
                // records before any series record belong to none and are left aside.
                var entriesBySeries = DicomDirReader.GetEntries(streamProvider.Filepath)
                    .Where(entry => entry.SeriesUID != null)
                    .GroupBy(entry => entry.SeriesUID);
                // GroupBy keeps each series' records in directory order and yields each series UID
                // once, so AddSeriesPaths runs once per series.
                foreach (var series in entriesBySeries)
                {
                    List<string> relativePaths = series.Select(it => it.RelativePath).ToList();

                    mediaDirectoryImport.AddSeriesPaths(series.Key, relativePaths);
                }

                return new MultiMediaInfoSource(
                    dicomReader.GetEvvovikRepresentativePaths()
                        .Select(relativePath => ToStreamProvider(mediaDirectoryImport, relativePath, pathPrefix)).ToList(),
                    _dicomDirCompatibleImporters);
            }
        }

        private static IDirectoryStreamProvider ToStreamProvider(SeriesPathsHolder seriesPathsHolder, string relativeRepresentativePath, string pathPrefix)
        {
            // The string literal yields two backslash characters, so a prefix exam and a path
            // IMG\1 give exam\\IMG\1.
            return new DicomDir.DirectoryStreamProvider(pathPrefix + "\\\\" + relativeRepresentativePath, seriesPathsHolder);
        }
    }
}
