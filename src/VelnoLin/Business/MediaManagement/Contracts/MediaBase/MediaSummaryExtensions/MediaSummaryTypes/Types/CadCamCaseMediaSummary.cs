/*
 * Types a media summary as a CADCAM case. It adds nothing to TypedMediaSummary, which forwards
 * each summary member to the wrapped IMediaSummary and loads MediaBaseMetadata lazily.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using VelnoLin.Data.Dto.Media;
using VelnoLin.Tools.Types;
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types
{
   public class CadCamCaseMediaSummary : TypedMediaSummary
   {
      public CadCamCaseMediaSummary(IMediaSummary mediaSummary, Lazy<MediaBaseMetadata> mediaBaseMetadata)
          : base(mediaSummary, mediaBaseMetadata)
      {
      }
   }
}
