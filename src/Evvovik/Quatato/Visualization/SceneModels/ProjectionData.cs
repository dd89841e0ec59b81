/*
 * Base bundle of volume data, projection transfer lookup table and filter for projection requests.
 * The fields are readonly, but the LUT array is stored by reference, so its contents can still
 * change.
 */
using System;
using VelnoLin.Tools.CppCliLib;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization.SceneModels
{
    public class ProjectionData
    {
        internal readonly SliceImage3DUShortCli VolumeData;
        public readonly double[] ProjectionTransferLut;
        internal readonly Action<QuatatoFilterData> FilterFunction;

        public ProjectionData(SliceImage3DUShortCli volumeData, double[] projectionTransferLut, Action<QuatatoFilterData> filterFunction)
        {
            VolumeData = volumeData;
            ProjectionTransferLut = projectionTransferLut;
            FilterFunction = filterFunction;
        }
    }
}
