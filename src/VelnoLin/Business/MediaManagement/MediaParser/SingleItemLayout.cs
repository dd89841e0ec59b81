/*
 * Places one item, tied to a series ID, in a rectangle given by X, Y, Width and Height, and holds
 * its raster image, slice projection and perspective projection views.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaParser;

namespace VelnoLin.Business.MediaManagement.MediaParser
{
    public class SingleItemLayout : ISingleItemLayout
    {
        public IRasterImage RasterImage { get; set; }
        public ISliceProjection SliceProjection { get; set; }
        public IPerspectiveProjection PerspectiveProjection { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
        public double Y { get; set; }
        public double X { get; set; }
        public string SeriesID { get; set; }
    }
}
