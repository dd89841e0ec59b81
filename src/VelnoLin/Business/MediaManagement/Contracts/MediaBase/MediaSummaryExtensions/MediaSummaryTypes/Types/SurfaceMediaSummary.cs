/*
 * Types a summary as surface media. It declares nothing beyond a constructor, so every value comes
 * from the wrapped summary through TypedMediaSummary.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using VelnoLin.Data.Dto.Media;
using VelnoLin.Tools.Types;
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types
{
   public class SurfaceMediaSummary : TypedMediaSummary
   {
      public SurfaceMediaSummary(IMediaSummary mediaSummary, Lazy<MediaBaseMetadata> mediaBaseMetadata)
          : base(mediaSummary, mediaBaseMetadata)
      {
      }
   }
}
