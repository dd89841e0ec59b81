/*
 * Immutable bundle of what a parallel projection needs. The base carries the volume data, the
 * transfer lookup table and the filter. This class adds the extent, slice plane, thickness,
 * projection and the rectangle to render into.
 */
using VelnoLin.Tools.CppCliLib;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using System;

namespace Evvovik.Quatato.Visualization.SceneModels
{
    public class ParallelProjectionData : ProjectionData
    {
        internal readonly SceneExtent Extent;
        internal readonly OrientedPlane SlicePlane;
        internal readonly double Thickness;
        internal readonly ParallelProjection Projection;
        internal readonly OrientedRectangle RenderRectangle;
        /// <summary>
        /// futureRenderRectangle is stored as RenderRectangle, and all fields are fixed at
        /// construction.
        /// </summary>
        public ParallelProjectionData(
            SliceImage3DUShortCli volumeData,
            SceneExtent extent,
            OrientedPlane slicePlane, 
            double thickness, 
            ParallelProjection projection, 
            OrientedRectangle futureRenderRectangle, 
            double[] projectionTransferLut, 
            Action<QuatatoFilterData> filterFunction) : base(volumeData, projectionTransferLut, filterFunction)
        {
            Extent = extent;
            SlicePlane = slicePlane;
            Thickness = thickness;
            Projection = projection;
            RenderRectangle = futureRenderRectangle;
        }
    }
}
