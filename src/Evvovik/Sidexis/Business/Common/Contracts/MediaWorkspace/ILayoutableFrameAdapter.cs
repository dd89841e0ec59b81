using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace
{
    /// <summary>
    /// A <see cref="ILayoutableFrameAdapter" /> provides the <see cref="IDynamicMediaWorkspaceBase" /> with a model specific
    /// mediaframe layout functionality on demand if possible.
    /// </summary>
    /// <remarks>This interface was introduced by SidexisTenTwo-Spitfire</remarks>
    public interface ILayoutableFrameAdapter
    {
        /// <summary>
        /// The Try methods below have an effect only on workspaces for which this returns true.
        /// </summary>
        bool IsLayoutableFrameHost(IMediaWorkspaceBase workspace);

        /// <summary>
        /// The arrange methods are best-effort and may leave the layout unchanged.
        /// </summary>
        void TryArrangeFramesSideBySide(IMediaWorkspaceBase workspace);

        /// <summary>
        /// Orders frames by their tooth state.
        /// </summary>
        void TryArrangeFramesByToothState(IMediaWorkspaceBase workspace);

        /// <summary>
        /// Stacks frames on top of one another rather than placing them side by side.
        /// </summary>
        void TryArrangeFramesOverlapped(IMediaWorkspaceBase workspace);
    }
}
