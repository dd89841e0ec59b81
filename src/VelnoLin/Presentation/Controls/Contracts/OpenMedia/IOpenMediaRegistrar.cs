/*
 * Contract for adding a workspace type to the open-media control, keyed by a logical type name and
 * given a category, a display name, and resource keys for its icon and icon brush.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

namespace VelnoLin.Presentation.Controls.Contracts.OpenMedia
{
    public interface IOpenMediaRegistrar
    {
        void RegisterWorkspaceInOpenMediaControl(string logicalTypeName, WorkspaceCategoryInfo categoryInfo, string displayName, string iconResourceKey, string iconBrushResourceKey);

        /// <summary>
        /// Also takes one tooltip for the enabled state and another for the disabled state.
        /// </summary>
        void RegisterWorkspaceInOpenMediaControl(string logicalTypeName, WorkspaceCategoryInfo categoryInfo, string displayName, string iconResourceKey, string iconBrushResourceKey, string toolTip, string disabledToolTip);

        /// <summary>
        /// Also takes a hyphenated form of the name.
        /// </summary>
        void RegisterWorkspaceInOpenMediaControl(string logicalTypeName, WorkspaceCategoryInfo categoryInfo, string displayName, string iconResourceKey, string iconBrushResourceKey, string toolTip, string disabledToolTip, string nameWithHyphen);
    }
}
