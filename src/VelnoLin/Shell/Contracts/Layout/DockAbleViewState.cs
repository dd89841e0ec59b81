// ReSharper disable once CheckNamespace

namespace VelnoLin.Shell.Contracts.Layout
{
    /// <summary>
    /// Display state of a dockable workspace; exactly one of the three at a time.
    /// </summary>
    public enum DockAbleViewState
    {
        /// <summary>
        /// Mouse is not over the workspace frame or the frame say I want be in AutoHidden mode
        /// </summary>
        AutoHidden,

        /// <summary>
        /// Workspace is docked
        /// </summary>
        Docked,

        /// <summary>
        /// Workspace is floating
        /// </summary>
        Floating
    }
}
