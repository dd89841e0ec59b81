/*
 * Marks a scan summary as the FS kind; its behaviour comes entirely from ScanMediaSummary and
 * TypedMediaSummary.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types
{
   public class FsScanMediaSummary : ScanMediaSummary
   {
      public FsScanMediaSummary(IMediaSummary mediaSummary, Lazy<MediaBaseMetadata> mediaBaseMetadata)
          : base(mediaSummary, mediaBaseMetadata)
      {
      }
   }
}
