/*
 * 3D volume frame view model that adds a clipping plane, a mesh adapter with opacity, a bone value
 * shift, a rotation, a transfer function and a CAD/CAM meshes case to the volume projection
 * contract.
 */
using VelnoLin.Business.MediaManagement.Contracts.CadCam;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.TransferFunction;
using VelnoLin.Presentation.Model.Contracts.IDataTypes;
using VelnoLin.Tools.Extensions.Media;
using System.Windows.Media.Media3D;

namespace VelnoLin.Presentation.Model.Contracts.MediaFrame
{
    public interface IMediaFrameVol3DViewModel : IMediaFrameViewModelVolProjection, IMediaFrameViewModel
    {
        OrientedRectangle ClippingPlane { get; set; }
        /// <summary>
        /// Like the slice contract, this hides the base Model, so implementers need an explicit
        /// implementation for one of the two.
        /// </summary>
        IMediaFrameVol3DModel Model { get; set; }

        IMeshModelAdapter Mesh { get; }
        double MeshOpacity { get; set; }
        double BoneValueShift { get; set; }

        /// <summary>
        /// Here the rotation is a Vector3D, not the double or Rotation types used by the other
        /// frame contracts.
        /// </summary>
        Vector3D Rotation { get; set; }
        ITransferFunctionModel TransferFunction { get; set; }

        IMeshModelAdapter GetMeshModelAdapter();

        IMeshesCaseAnnotationModel CadCamMeshesCase { get; }
    }
}
