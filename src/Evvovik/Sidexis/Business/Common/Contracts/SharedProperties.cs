/*
 * Fixed minimum and maximum media frame sizes of 64 by 64 and 8192 by 8192, exposed both as
 * separate dimensions and as WPF Size values.
 */
using System.Windows;

namespace Evvovik.Sidexis.Business.Common.Contracts
{
    public static class SharedProperties
    {
        public static double MinMediaFrameWidth { get; } = 64;
        public static double MinMediaFrameHeight { get; } = 64;
        public static double MaxMediaFrameWidth { get; } = 8192;
        public static double MaxMediaFrameHeight { get; } = 8192;
        /// <summary>
        /// Static initializers run in textual order, so the widths and heights above are already
        /// set when these sizes are built.
        /// </summary>
        public static Size MinMediaFrameSize { get; } = new Size(MinMediaFrameWidth, MinMediaFrameHeight);
        public static Size MaxMediaFrameSize { get; } = new Size(MaxMediaFrameWidth, MaxMediaFrameHeight);
    }
}
