using System;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.Domain.Core;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using Image = VelnoLin.Tools.CppCliLib.Image2DUShortCli;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// The curved (panorama) projection of a volume along the spline of the scene's region of interest. The image
    /// spans the region from RoiStart to RoiEnd along the curve (x) and its height (y), as the region's corner
    /// points do; it is rebuilt when the region changes.
    /// </summary>
    public partial class SceneModelVolume2DSplineProjection : SceneModelVolume2DProjection<Scene2DProjectionSplineRoi>
    {
        private OrientedRectangle _renderRectangle = new OrientedRectangle
        {
            P = new Point3D(0, 0, 0),
            U = new Vector3D(1, 0, 0),
            V = new Vector3D(0, 1, 0)
        };

        private int _previousRoiModificationCount = -1;
        private int _previousRoiInstanceNo = -1;

        public SceneModelVolume2DSplineProjection(SceneModelConfig<Scene2DProjectionSplineRoi> config, VolumeScan volume, ITransferFuncLutProvider<uint> transferFunction)
            : base(config, volume, transferFunction, 0.0)
        {
        }

        public override OrientedRectangle RenderRectangle
        {
            get { return _renderRectangle; }
        }

        public override Scene SceneBase
        {
            get { return Scene; }
        }

        /// <summary>The rectangle of the region in the scene: along the curve from RoiStart to RoiEnd, the height centred.</summary>
        private static OrientedRectangle CreateRenderRectangle(SplineDefinedRoi roi)
        {
            return new OrientedRectangle
            {
                P = new Point3D(roi.RoiStart, -roi.Height / 2, 0),
                U = new Vector3D(roi.RoiEnd - roi.RoiStart, 0, 0),
                V = new Vector3D(0, roi.Height, 0)
            };
        }

        private SceneModels.SplineProjectionData CreateProjectionData(SplineDefinedRoi roi)
        {
            var voxelSize = Volume.VoxelSize;
            var resolution = Math.Min(voxelSize.Z, Math.Min(voxelSize.Y, voxelSize.X));
            var worldToModel = roi.CurrentTransform.GetFinalMatrix();
            worldToModel.Invert();
            return new SceneModels.SplineProjectionData(VolumeData, Volume.DataProperties.MaxGrayValue, true,
                new SplineDefinedProjection<SplineDefinedRoi>(roi), roi.ModificationCount, roi.InstanceNo,
                ProjectionTransferLut, FilterFunction, resolution, resolution, worldToModel,
                Volume.CurrentTransform.GetFinalMatrix(), roi.RoiOffsetNormal);
        }

        /// <summary>The projection is computed at once; the spline projection has no background computation.</summary>
        protected override Image AsynchronousProjectionImageGeneration()
        {
            return SynchronousProjectionImageGeneration();
        }

        protected override Image SynchronousProjectionImageGeneration()
        {
            ForceSynchronousProjectionImageGeneration = false;
            var roi = Scene.RegionOfInterest;
            if (roi == null)
            {
                return m_Image;
            }

            var data = CreateProjectionData(roi);
            var rectangle = CreateRenderRectangle(roi);
            m_Image = ComputeProjection(data, rectangle);
            _renderRectangle = rectangle;
            _previousRoiModificationCount = data.SplineRoiModificationCount;
            _previousRoiInstanceNo = data.SplineRoiInstanceNo;
            return m_Image;
        }

        /// <summary>The image holds while it was made for this region in its current state.</summary>
        protected override bool IsCachedImageCurrent()
        {
            var roi = Scene.RegionOfInterest;
            return m_Image != null && roi != null &&
                   roi.InstanceNo == _previousRoiInstanceNo &&
                   roi.ModificationCount == _previousRoiModificationCount;
        }
    }
}
