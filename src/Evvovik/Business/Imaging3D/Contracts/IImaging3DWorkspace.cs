using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;

namespace Evvovik.Business.Imaging3D.Contracts
{
    /// <summary>
    /// The examination 3D workspace: one volume shown in a layout that the user switches.
    /// </summary>
    public interface IImaging3DWorkspace : ISidexisMediaWorkspaceModel, IViewDirectionProvider, IMediaWorkspacePrototype, IViewFocusStateProvider
    {
        /// <summary>
        /// The current layout; null until a volume is shown.
        /// </summary>
        IImaging3DLayout Layout { get; }

        Imaging3DLayoutModus Modus { get; }

        bool IsAnnotationHidden { get; set; }

        IMediaFrameModel MaximizedFrame { get; }

        void ChangeModus(Imaging3DLayoutModus imaging3DLayoutModus);

        void MaximizeFrame(IMediaFrameModel frame);

        void DemaximizeFrame();
    }
}
