using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport
{
    /// <summary>
    /// GatherMedia may return null when the stream is not recognized.
    /// </summary>
    public interface IMediaFileImporter
    {
        IMediaInfoSource GatherMedia(IStreamProvider streamProvider);
        List<string> GetSupportedFileExtensions();
    }
}
