using VelnoLin.Business.MediaManagement.Contracts.CadCam;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
   /// <summary>
   /// Optional <see cref="IMediaViewIntent"/> metadata for mesh media. Can be used to
   /// specify, whether a CAD or CAM mesh should be opened. The normal use case would be
   /// opening the generated CAM mesh from a CAD/CAM case to enable e.g. comparison workflows
   /// </summary>
   public class MeshMetadata
   {
      /// <summary>
      /// Parameterless form leaves MeshDescriptor null, meaning no CAD or CAM mesh was chosen.
      /// </summary>
      public MeshMetadata()
      {
      }

      public MeshMetadata(CadCamMeshDescriptor meshDescriptor)
      {
         MeshDescriptor = meshDescriptor;
      }

      public CadCamMeshDescriptor MeshDescriptor { get; set; }
   }
}
