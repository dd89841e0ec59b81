/*
 * Media contract for a CAD/CAM case: receives surface models through LoadSurfaces with one uniform
 * scaling factor, and carries a normals-flipped flag, a 3D transformation and a ready-for-import
 * step.
 */
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.MediaAspects;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    public interface ICadCamCaseModel : IMediaBaseModel, ITransformationCapability
    {
        bool MeshNormalsFlipped { get; set; }
        double UniformMeshScalingFactor { get; set; }
        void SetReadyForImport();
        void LoadSurfaces(List<ISurfaceModel> surfaces, double uniformMeshScalingFactor);
    }
}
