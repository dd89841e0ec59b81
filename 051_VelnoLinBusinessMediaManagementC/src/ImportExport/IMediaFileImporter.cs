using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport
{
    /// <summary>
    /// TryGatherMedia may return null when the stream is not recognized.
    /// </summary>
    public interface IMediaFileImporter
    {
        bool CanFilesBeDirectoryMonitored { get; }
        IMediaInfoSource TryGatherMedia(IStreamProvider streamProvider);
        List<string> GetSupportedFileExtensions();
    }
}
