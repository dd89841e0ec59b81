using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using VelnoLin.Data.Dto.Media;
using VelnoLin.Tools.Types;
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types
{
   /// <summary>
   /// Scan summary for 2D X-ray scans; adds no members.
   /// </summary>
   public class XRay2DScanMediaSummary : ScanMediaSummary
   {
      public XRay2DScanMediaSummary(IMediaSummary mediaSummary, Lazy<MediaBaseMetadata> mediaBaseMetadata)
         : base(mediaSummary, mediaBaseMetadata)
      {
      }
   }
}
