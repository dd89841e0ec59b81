/*
 * Groups a raster image header with a rotation angle and an axis-aligned mirroring value.
 */
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
   public class RasterImageMetadata
   {
      public RasterImageHeader Header { get; set; }

      public double Rotation { get; set; }

      public AxisAligned2DMirroring Mirroring { get; set; }
   }
}
