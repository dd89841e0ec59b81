namespace VelnoLin.Business.MediaManagement.Contracts.Acquisition
{
    /// <summary>
    /// A correction laid over the recorded acquisition info of a medium, stored as typed metadata of the medium.
    /// </summary>
    public class AcquisitionInfoPatch
    {
    }
}
