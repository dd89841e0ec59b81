using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using VelnoLin.Data.Dto.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Types;
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types
{
   /// <summary>
   /// Adds a raster header that is loaded only when first read.
   /// </summary>
   public class RasterImageMediaSummary : TypedMediaSummary
   {
      // Held as object: the header's type holds a WPF pixel format, and where WPF is missing (Mono) no
      // Lazy<RasterImageHeader> can be created once that type failed to load, though no summary list reads the header.
      private readonly Lazy<object> _rasterImageHeader;

      public RasterImageMediaSummary(IMediaSummary mediaSummary, Lazy<MediaBaseMetadata> mediaBaseMetadata, Lazy<object> rasterImageHeader)
          : base(mediaSummary, mediaBaseMetadata)
      {
         _rasterImageHeader = rasterImageHeader;
      }

      /// <summary>
      /// The first read runs the Lazy factory; any exception from it is raised here.
      /// </summary>
      public RasterImageHeader RasterImageHeader => (RasterImageHeader)_rasterImageHeader.Value;
   }
}
