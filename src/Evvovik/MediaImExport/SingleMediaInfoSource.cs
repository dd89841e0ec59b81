/*
 * Wraps one MediaInfo as an IMediaInfoSource. GetMediaInfos ignores the token and returns the same
 * one-element list on each call, so any changes a caller makes to the list persist for later
 * callers.
 */
using System.Threading;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;

namespace Evvovik.MediaImExport
{
    public class SingleMediaInfoSource : IMediaInfoSource
    {
        private readonly List<MediaInfo> _mediaInfos;

        public SingleMediaInfoSource(MediaInfo mediaInfo)
        {
            _mediaInfos = new List<MediaInfo> {mediaInfo};
        }

        public List<MediaInfo> GetMediaInfos(CancellationToken token)
        {
            return _mediaInfos;
        }
    }
}
