namespace VelnoLin.Business.MediaManagement.Contracts.CadCam
{
    /// <summary>
    /// A request to rotate the meshes of a CAD/CAM case; a new instance asks for another rotation.
    /// </summary>
    public class MeshRotationRequest
    {
    }
}
