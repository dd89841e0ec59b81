/*
 * Layout region at X, Y with a Width and Height that arranges several items in a wrap panel. It
 * has an integer Max, an Ordering, and separate lists of perspective, slice and raster image
 * settings.
 */
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaParser
{
    public interface IWrapPanelLayout
    {
        double Height { get; set; }

        int Max { get; set; }

        IOrdering Ordering { get; set; }

        IList<IPerspectiveProjection> PerspectiveProjections { get; set; }

        IList<IRasterImage> RasterImages { get; set; }

        IList<ISliceProjection> SliceProjections { get; set; }

        double Width { get; set; }

        double X { get; set; }

        double Y { get; set; }
    }
}
