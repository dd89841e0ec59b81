/*
 * Three-stage state of an offscreen render request: uninitialized, initializing, initialized.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base
{
    public enum OffscreenRenderRequestState
    {
        Uninitialized,
        Initializing,
        Initialized
    }
}
