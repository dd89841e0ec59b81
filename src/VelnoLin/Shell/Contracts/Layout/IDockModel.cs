// ReSharper disable once CheckNamespace

namespace VelnoLin.Shell.Contracts.Layout
{
    /// <summary>
    /// State of one docked item wrapping a dockable view.
    /// </summary>
    public interface IDockModel
    {
        /// <summary>
        /// Derived from the view's state and refreshed by RefreshState.
        /// </summary>
        bool IsDocked { get; }

        IDockAbleViewCharacteristics View { get; }

        bool IsFloatAble { get; }

        bool IsDockAble { get; }

        bool IsPanelResizeAble { get; }

        bool IsWindowResizeAble { get; }

        /// <summary>
        /// Settable, unlike the other flags, which mirror the view.
        /// </summary>
        bool IsContentVisible { get; set; }

        /// <summary>
        ///     Refreshes current docked workspace state.
        /// </summary>
        void RefreshState();
    }
}
