/*
 * Yields the media infos gathered from an import source; the token defaults to
 * CancellationToken.None.
 */
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using System.Collections.Generic;
using System.Threading;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport
{
    public interface IMediaInfoSource
    {
        List<MediaInfo> GetMediaInfos(CancellationToken token = default);
    }
}
