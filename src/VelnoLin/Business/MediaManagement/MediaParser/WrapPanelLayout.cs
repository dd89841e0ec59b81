/*
 * Plain data holder for a wrap-panel layout: the raster images and slice and perspective
 * projections it contains, their ordering, its position and size, and a Max count. No property is
 * initialized, so the lists start as null.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaParser;

namespace VelnoLin.Business.MediaManagement.MediaParser
{
    public class WrapPanelLayout : IWrapPanelLayout
    {
        #region Properties
        public IList<IRasterImage> RasterImages { get; set; }
        public IList<ISliceProjection> SliceProjections { get; set; }
        public IList<IPerspectiveProjection> PerspectiveProjections { get; set; }
        public IOrdering Ordering { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
        public double Y { get; set; }
        public double X { get; set; }
        public int Max { get; set; }
        #endregion
    }
}
