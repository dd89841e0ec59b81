using System.Collections.Generic;
using System.IO;
using System.Linq;
using DicomWrapper;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Tools.MediaFileIO;
using Evvovik.MediaImExport.FileImport.Directory;
using SeriesPathsHolder = Evvovik.MediaImExport.FileImport.Directory.SeriesPathsHolder;

namespace Evvovik.MediaImExport.FileImport
{
    public class DicomDirFileImporter : IMediaFileImporter
    {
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
            using (var stream = streamProvider.ProvideStream())
            using (var dicomReader = new DicomReader(stream))
            {
                if (!dicomReader.IsDicomDir())
                {
                    return null;
                }

                string pathPrefix = Path.GetDirectoryName(streamProvider.Filepath);
                var mediaDirectoryImport = new SeriesPathsHolder(pathPrefix);
                var patientIDs = dicomReader.GetAllPatientIDs();
                foreach (string patientID in patientIDs)
                {
                    foreach (string studyUID in dicomReader.GetAllStudyUIDsForPatient(patientID))
                    {
                        foreach (string seriesUID in dicomReader.GetAllSeriesUIDsForStudy(patientID, studyUID))
                        {
                            List<string> relativePaths = dicomReader.GetAllSeriesElements(patientID, studyUID, seriesUID)
                                .Select(it => it._relativePath).ToList();

                            mediaDirectoryImport.AddSeriesPaths(seriesUID, relativePaths);
                        }
                    }
                }

                return new MultiMediaInfoSource(
                    dicomReader.GetAllRepresentatives()
                        .Select(rep => ToStreamProvider(mediaDirectoryImport, rep, pathPrefix)).ToList(),
                    _dicomDirCompatibleImporters);
            }
        }

        private static IDirectoryStreamProvider ToStreamProvider(SeriesPathsHolder seriesPathsHolder, Representative representative, string pathPrefix)
        {
            return new DicomDir.DirectoryStreamProvider(pathPrefix + "\\\\" + representative.relRepresentativePath, seriesPathsHolder);
        }
    }
}
