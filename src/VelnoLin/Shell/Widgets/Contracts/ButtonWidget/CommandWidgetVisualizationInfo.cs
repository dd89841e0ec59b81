/*
 * Extends widget visualization data with command-widget display settings: an icon and brush
 * resource name, a name, separate tooltips for the enabled and disabled states, a group, and the
 * highlight-when-disabled flag.
 */
namespace VelnoLin.Shell.Widgets.Contracts.ButtonWidget
{
    public class CommandWidgetVisualizationInfo : WidgetVisualizationInfo
    {
        #region Public Properties

        public string Icon { get; set; }

        public string IconBrushResourceName { get; set; }

        public string Name { get; set; }

        public string ToolTipEnabled { get; set; }

        public string ToolTipDisabled { get; set; }

        public string Group { get; set; }

        /// <summary>
        ///     Specifies whether the command widget highlighting also for disabled.
        /// </summary>
        public bool HighLightWhenDisabled { get; set; }

        #endregion
    }
}
