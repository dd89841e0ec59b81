using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    // The intention of this interface is to decouple history of BCG synch's from UI and Media Import.
    public interface IWorkspaceBCGFilterSynchronizer
    {
        /// <summary>
        /// Drops stored settings so later frames start from the MediaFrameBCGConstants defaults.
        /// </summary>
        void RemoveSettings();
        void StoreSettingsOfMediaFrame(IMediaFrameModel mediaFrame);
        /// <summary>
        /// Applies previously stored BCG settings to a frame, for example when it is imported into
        /// an already synchronised workspace.
        /// </summary>
        void LoadSettingsForMediaFrame(IMediaFrameModel mediaFrame);
    }
}
