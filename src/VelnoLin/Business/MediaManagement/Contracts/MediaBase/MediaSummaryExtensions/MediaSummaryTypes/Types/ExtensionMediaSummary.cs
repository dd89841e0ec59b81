/*
 * Types a summary as extension media. The constructor only hands the wrapped summary and the lazy
 * metadata to TypedMediaSummary, so all of its behaviour is that base class's forwarding.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using VelnoLin.Data.Dto.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Types;
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types
{
    public class ExtensionMediaSummary : TypedMediaSummary
    {

        public ExtensionMediaSummary(IMediaSummary mediaSummary, Lazy<MediaBaseMetadata> mediaBaseMetadata)
            : base(mediaSummary, mediaBaseMetadata)
        {
            
        }
    }
}
