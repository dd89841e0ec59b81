/*
 * Layout that places one item at X, Y with a Width and Height. It carries a series ID plus
 * perspective, slice and raster image settings.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.MediaParser
{
    public interface ISingleItemLayout
    {
        double Height { get; set; }

        IPerspectiveProjection PerspectiveProjection { get; set; }

        IRasterImage RasterImage { get; set; }

        string SeriesID { get; set; }

        ISliceProjection SliceProjection { get; set; }

        double Width { get; set; }

        double X { get; set; }

        double Y { get; set; }
    }
}
