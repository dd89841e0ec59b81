using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

// INFORMATION:
// - IMediaSaver impl must be a singleton and is multi-used by different modules such as LightDesk, imaging3D and capture
// - imlementations for the media saver component must not be used to switch the state of currently exposed & dirty media in the media workspace 

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaManagement
{
    /// <summary>
    /// Shared singleton service; see the information notes above the namespace.
    /// </summary>
    public interface IMediaSaver
    {
        /// <summary>
        /// Saves the whole media tree starting at the given root, not just a single node.
        /// </summary>
        void SaveTree(IMediaBaseModelRoot root);
    }
}
