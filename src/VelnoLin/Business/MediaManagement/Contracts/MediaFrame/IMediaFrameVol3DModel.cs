/*
 * 3D volume frame contract built on the box ROI focus point frame. It adds a clipping plane, a
 * mesh with opacity, CAD/CAM case data, a bone value shift, a rotation and a transfer function.
 */
using VelnoLin.Business.MediaManagement.Contracts.CadCam;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.TransferFunction;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame
{
    public interface IMediaFrameVol3DModel : IMediaFrameBoxRoiFocusPoint
    {
        OrientedRectangle ClippingPlane { get; set; }
        
        IMeshModel Mesh { get; set; }

        ICadCamCaseModel CadCamCaseModel { get; set; }

        double MeshOpacity { get; set; }

        /// <summary>
        /// Range paired with MeshOpacity, as BoneValueShiftRange is with BoneValueShift.
        /// </summary>
        RangeWithDefault<double> MeshOpacityRange { get; }

        double BoneValueShift { get; set; }

        RangeWithDefault<double> BoneValueShiftRange { get; }

        Tools.Extensions.Rotation Rotation { get; set; }

        ITransferFunctionModel TransferFunction { get; set; }

        VelnoLin.Business.MediaManagement.Contracts.CadCam.IMeshesCaseAnnotationModel CadCamMeshesCase { get; }

        /// <summary>
        /// Exposed as a mutable List rather than a read-only view, so callers can change its
        /// contents in place.
        /// </summary>
        System.Collections.Generic.List<VelnoLin.Business.MediaManagement.Contracts.CadCam.IMeshAnnotationModel> CadCamMeshList { get; }
    }
}
