/*
 * Immutable bundle of the parameters for a spline-defined projection, on top of the shared volume,
 * transfer lookup table and filter. It keeps the spline, the ROI modification count and instance
 * number, both resolutions, both matrices, the offset, VolMax and the slice-averaging flag as they
 * were when the bundle was built.
 */
using System;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.Domain.Core;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization.SceneModels
{
    public class SplineProjectionData : ProjectionData
    {
        internal readonly double Offset;
        internal readonly int VolMax;
        internal readonly bool AverageSlices;
        internal readonly SplineDefinedProjection<SplineDefinedRoi> Spline;
        internal readonly int SplineRoiModificationCount;
        internal readonly int SplineRoiInstanceNo;
        internal readonly double Resolution;
        internal readonly double SamplingResolutionAlongRay;
        internal readonly Matrix3D WorldToModelTransform;
        internal readonly Matrix3D VolumeMatrix;

        /// <summary>
        /// Parameter order differs from field order: offset comes last, and roiModificationCount
        /// and roiInstanceNo feed SplineRoiModificationCount and SplineRoiInstanceNo. The Matrix3D
        /// arguments are structs and are copied, while spline is stored by reference.
        /// </summary>
        public SplineProjectionData(SliceImage3DUShortCli volumeData, int volMax, bool averageSlices,
            SplineDefinedProjection<SplineDefinedRoi> spline, int roiModificationCount, int roiInstanceNo, 
            double[] projectionTransferLut, 
            Action<QuatatoFilterData> filterFunction, 
            double resolution,
            double samplingResolutionAlongRay,
            Matrix3D worldToModelTransform,
            Matrix3D volumeMatrix,
            double offset
            )
            : base(volumeData, projectionTransferLut, filterFunction)
        {
            VolMax = volMax;
            AverageSlices = averageSlices;
            Spline = spline;
            SplineRoiModificationCount = roiModificationCount;
            SplineRoiInstanceNo = roiInstanceNo;
            Resolution = resolution;
            SamplingResolutionAlongRay = samplingResolutionAlongRay;
            VolumeMatrix = volumeMatrix;
            WorldToModelTransform = worldToModelTransform;
            Offset = offset;
        }
    }
}
