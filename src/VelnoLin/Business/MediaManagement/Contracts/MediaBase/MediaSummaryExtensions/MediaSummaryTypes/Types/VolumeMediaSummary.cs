/*
 * Types a summary as volume media and adds a VolumeHeader held in a Lazy. The header is produced
 * when VolumeHeader is first read and then reused, while the remaining members are forwarded by
 * TypedMediaSummary.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using VelnoLin.Data.Dto.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Types;
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types
{
   public class VolumeMediaSummary : TypedMediaSummary
   {
      private readonly Lazy<VolumeHeader> _volumeHeader;

      public VolumeMediaSummary(IMediaSummary mediaSummary, Lazy<MediaBaseMetadata> mediaBaseMetadata, Lazy<VolumeHeader> volumeHeader)
          : base(mediaSummary, mediaBaseMetadata)
      {
         _volumeHeader = volumeHeader;
      }

      public VolumeHeader VolumeHeader => _volumeHeader.Value;
   }
}
