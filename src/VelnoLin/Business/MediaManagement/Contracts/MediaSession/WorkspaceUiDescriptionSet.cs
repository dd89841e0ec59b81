/*
 * UI description for a workspace: display name, icon key and icon brush key go to the base, with
 * an optional tooltip, a tooltip for the disabled state and a hyphenated name on top. Each longer
 * constructor adds values, and any not passed stay null.
 */
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    public class WorkspaceUiDescriptionSet : UiDescriptionSet
    {
        /// <summary>
        /// Takes the display name first but hands it to the base last.
        /// </summary>
        public WorkspaceUiDescriptionSet(string displayName, string iconResourceKey, string iconBrushResourceKey)
            : base(iconResourceKey, iconBrushResourceKey, displayName)
        {
        }

        public WorkspaceUiDescriptionSet(string displayName, string iconResourceKey, string iconBrushResourceKey, string toolTip, string disabledToolTip)
            : base(iconResourceKey, iconBrushResourceKey, displayName)
        {
            ToolTip = toolTip;
            DisabledToolTip = disabledToolTip;
        }

        /// <summary>
        /// The only constructor that sets NameWithHyphen.
        /// </summary>
        public WorkspaceUiDescriptionSet(string displayName, string iconResourceKey, string iconBrushResourceKey, string toolTip, string disabledToolTip, string nameWithHyphen)
            : base(iconResourceKey, iconBrushResourceKey, displayName)
        {
            ToolTip = toolTip;
            DisabledToolTip = disabledToolTip;
            NameWithHyphen = nameWithHyphen;
        }

        public string NameWithHyphen { get; private set; }
        public string ToolTip { get; private set; }
        public string DisabledToolTip { get; private set; }
    }
}
