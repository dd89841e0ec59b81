using System.Windows.Input;

namespace Evvovik.Presentation.MediaDisplay
{
    /// <summary>
    /// Defines a set of routed commands that are related to the lightdesk.
    /// </summary>
    public class LightDeskCommands
    {
        /// <summary>
        /// Empty Constructor
        /// </summary>
        public LightDeskCommands()
        {
        }

        /// <summary>
        /// Represents the frame close command.
        /// </summary>
        public static readonly RoutedCommand FrameCloseCommand = new RoutedCommand("FrameCloseCommand", typeof(LightDeskCommands));

        /// <summary>
        /// Represents the frame rotate command.
        /// </summary>
        public static readonly RoutedCommand FrameRotateCommand = new RoutedCommand("FrameRotateCommand", typeof(LightDeskCommands));

        /// <summary>
        /// Represents the frame maximize command.
        /// </summary>
        public static readonly RoutedCommand FrameMaximizeCommand = new RoutedCommand("FrameMaximizeCommand", typeof(LightDeskCommands));

        /// <summary>
        /// Represents the frame restore to normal cmd.
        /// </summary>
        public static readonly RoutedCommand FrameRestoreNormalCommand = new RoutedCommand("FrameRestoreNormalCommand", typeof(LightDeskCommands));

        /// <summary>
        /// The toggle frame adjustment cmd.
        /// </summary>
        public static readonly RoutedCommand ToggleAdjustmentModeCommand = new RoutedCommand("ToggleAdjustmentModeCommand", typeof(LightDeskCommands));

        /// <summary>
        /// The Reset Frame Adjustment cmd
        /// </summary>
        public static readonly RoutedCommand FrameResetAdjustmentCommand =
            new RoutedCommand("FrameResetAdjustmentCommand", typeof(LightDeskCommands));
    }
}
