using System;

namespace VelnoLin.Shell.Indication
{
    /// <summary>
    /// How an indicator shows itself and the view it opens. The indicator and view flags combine;
    /// Balloon, Popup and Window say where the opened view appears.
    /// </summary>
    [Flags]
    public enum IndicationMode
    {
        None = 0,

        /// <summary>
        /// The indicator itself is shown.
        /// </summary>
        IndicatorOnly = 1,

        /// <summary>
        /// The indicator opens its view.
        /// </summary>
        OpenViewOnly = 2,

        /// <summary>
        /// An indicator that opens its view.
        /// </summary>
        ViewIndicator = IndicatorOnly | OpenViewOnly,

        /// <summary>
        /// The view opens in a balloon beside the indicator; the default.
        /// </summary>
        Balloon = 4,

        /// <summary>
        /// The view opens in a popup, which keeps no position of its own.
        /// </summary>
        Popup = 8,

        /// <summary>
        /// The view opens in a floating window.
        /// </summary>
        Window = 16
    }
}
