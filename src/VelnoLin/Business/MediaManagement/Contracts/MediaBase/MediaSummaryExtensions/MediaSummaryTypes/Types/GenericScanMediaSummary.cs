/*
 * Types a scan summary that needs no specific scan kind. Like its sibling scan summaries, it
 * passes its two arguments straight to ScanMediaSummary and declares no members of its own.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using VelnoLin.Data.Dto.Media;
using VelnoLin.Tools.Types;
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types
{
   public class GenericScanMediaSummary : ScanMediaSummary
   {
      public GenericScanMediaSummary(IMediaSummary mediaSummary, Lazy<MediaBaseMetadata> mediaBaseMetadata)
          : base(mediaSummary, mediaBaseMetadata)
      {
      }
   }
}
