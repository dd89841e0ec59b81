// ReSharper disable once CheckNamespace

namespace VelnoLin.Shell.Contracts.Layout
{
    /// <summary>
    /// Floating window characteristics of a view, keyed by Id.
    /// </summary>
    public interface IFloatAbleViewCharacteristics : IViewCharacteristics
    {
        /// <summary>
        /// Gets the id.
        /// </summary>
        /// <value>The id.</value>
        string Id { get; }

        /// <summary>
        /// Gets or sets the width of the current.
        /// </summary>
        /// <value>The width of the current.</value>
        double CurrentWidth { get; set; }

        /// <summary>
        /// Gets or sets height of the current.
        /// </summary>
        /// <value>The height of the current.</value>
        double CurrentHeight { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether this workspace is float able (has a floating mode).
        /// </summary>
        /// <value><c>true</c> if this instance is float able; otherwise, <c>false</c>.</value>
        bool IsFloatAble { get; set; }

        /// <summary>
        /// Width of the window in floating mode
        /// </summary>
        double FloatingWidth { get; set; }

        /// <summary>
        /// Min width of the window in floating mode
        /// </summary>
        double FloatingMinWidth { get; set; }

        /// <summary>
        /// Max width of the window in floating mode
        /// </summary>
        double FloatingMaxWidth { get; set; }

        /// <summary>
        /// Height of the window in floating mode
        /// </summary>
        double FloatingHeight { get; set; }

        /// <summary>
        /// Min height of the window in floating mode
        /// </summary>
        int FloatingMinHeight { get; set; }

        /// <summary>
        /// Max height of the window in floating mode
        /// </summary>
        int FloatingMaxHeight { get; set; }

        /// <summary>
        /// Left position of the window in floating mode
        /// </summary>
        double FloatingWindowLeft { get; set; }

        /// <summary>
        /// Top position of the window in floating mode
        /// </summary>
        double FloatingWindowTop { get; set; }

        /// <summary>
        /// Is the view using the full window width/height or has a right/bottom main splitter
        /// </summary>
        bool IsWindowResizeAble { get; }

        /// <summary>
        /// Sets the current size; use SetWindowSize when the window size must change too.
        /// </summary>
        void SetSize(double width, double height);

        /// <summary>
        /// Sets content size and floating window size together, e.g. 400 by 300 content inside a
        /// 420 by 340 window.
        /// </summary>
        void SetWindowSize(double width, double height, double windowWidth, double windowHeight);
    }
}
