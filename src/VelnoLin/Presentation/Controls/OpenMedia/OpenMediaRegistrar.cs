using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Presentation.Controls.Contracts.OpenMedia;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Presentation.Controls.OpenMedia
{
    /// <summary>
    /// Registers a workspace type for the open media control: its category (with the phase it is listed in) and
    /// its name, icon and tool tips, both under the workspace's logical type name. <see cref="OpenMediaModel"/>
    /// reads the category, <see cref="OpenMediaViewModel"/> the name and icon.
    /// </summary>
    public class OpenMediaRegistrar : IOpenMediaRegistrar
    {
        private readonly IUiResourceRegistrar _uiResourceRegistrar;

        public OpenMediaRegistrar(IUiResourceRegistrar uiResourceRegistrar)
        {
            _uiResourceRegistrar = uiResourceRegistrar;
        }

        public void RegisterWorkspaceInOpenMediaControl(string logicalTypeName, WorkspaceCategoryInfo categoryInfo, string displayName, string iconResourceKey, string iconBrushResourceKey)
        {
            Register(logicalTypeName, categoryInfo, new WorkspaceUiDescriptionSet(displayName, iconResourceKey, iconBrushResourceKey));
        }

        public void RegisterWorkspaceInOpenMediaControl(string logicalTypeName, WorkspaceCategoryInfo categoryInfo, string displayName, string iconResourceKey, string iconBrushResourceKey, string toolTip, string disabledToolTip)
        {
            Register(logicalTypeName, categoryInfo, new WorkspaceUiDescriptionSet(displayName, iconResourceKey, iconBrushResourceKey, toolTip, disabledToolTip));
        }

        public void RegisterWorkspaceInOpenMediaControl(string logicalTypeName, WorkspaceCategoryInfo categoryInfo, string displayName, string iconResourceKey, string iconBrushResourceKey, string toolTip, string disabledToolTip, string nameWithHyphen)
        {
            Register(logicalTypeName, categoryInfo, new WorkspaceUiDescriptionSet(displayName, iconResourceKey, iconBrushResourceKey, toolTip, disabledToolTip, nameWithHyphen));
        }

        private void Register(string logicalTypeName, WorkspaceCategoryInfo categoryInfo, WorkspaceUiDescriptionSet description)
        {
            _uiResourceRegistrar.Register(logicalTypeName, categoryInfo);
            _uiResourceRegistrar.Register(logicalTypeName, description);
        }
    }
}
