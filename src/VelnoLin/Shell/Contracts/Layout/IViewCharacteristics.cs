using System;

// ReSharper disable once CheckNamespace

namespace VelnoLin.Shell.Contracts.Layout
{
    /// <summary>
    /// Basic display characteristics shared by all workspace views.
    /// </summary>
    public interface IViewCharacteristics
    {
        /// <summary>
        /// Gets a value indicating whether [remain visible in fullscreen mode].
        /// </summary>
        /// <value><c>true</c> if [remain visible in fullscreen mode]; otherwise, <c>false</c>.</value>
        bool RemainVisibleInFullscreenMode { get; }

        /// <summary>
        /// Gets the title of the view
        /// </summary>
        /// <value>The view title.</value>
        string ViewTitle { get; }

        /// <summary>
        /// Gets the preview picture of the workspace.
        /// </summary>
        /// <value>The preview URI.</value>
        Uri PreviewUri { get; }
    }
}
