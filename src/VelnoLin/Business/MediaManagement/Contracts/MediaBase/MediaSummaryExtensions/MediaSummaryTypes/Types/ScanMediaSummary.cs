/*
 * Serves as the abstract base for the scan summaries, FS, generic, XRay2D and XRay3D. It adds no
 * members; it only groups them, and its protected constructor forwards to TypedMediaSummary.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using VelnoLin.Data.Dto.Media;
using VelnoLin.Tools.Types;
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types
{
   public abstract class ScanMediaSummary : TypedMediaSummary
   {
      protected ScanMediaSummary(IMediaSummary mediaSummary, Lazy<MediaBaseMetadata> mediaBaseMetadata)
         : base(mediaSummary, mediaBaseMetadata)
      {
      }
   }
}
