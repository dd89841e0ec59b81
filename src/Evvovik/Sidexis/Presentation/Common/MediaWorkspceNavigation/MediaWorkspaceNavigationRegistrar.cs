/*
 * Stores and looks up a workspace's navigation description through the shared UI resource
 * registrar. Registration files two entries under the same logical type name: the category info,
 * and a pair of display name and icon key. Lookup reads that pair back by the name it was
 * registered under.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.Extensions.Media;
using Evvovik.Sidexis.Presentation.Common.Contracts.MediaWorkspaceNavigation;

namespace Evvovik.Sidexis.Presentation.Common.MediaWorkspceNavigation
{
    public class MediaWorkspaceNavigationRegistrar : IMediaWorkspaceNavigationRegistrar
    {
        private readonly IUiResourceRegistrar _uiResourceRegistrar;

        public MediaWorkspaceNavigationRegistrar(IUiResourceRegistrar uiResourceRegistrar)
        {
            _uiResourceRegistrar = uiResourceRegistrar;
        }

        public void RegisterWorkspaceForMediaWorkspaceNavigation(string logicalTypeName, WorkspaceCategoryInfo categoryInfo, string displayName, string iconResourceKey)
        {
            // Both entries share the key logicalTypeName and are told apart only by the type
            // argument.
            _uiResourceRegistrar.Register<WorkspaceCategoryInfo>(logicalTypeName, categoryInfo);
            _uiResourceRegistrar.Register<NavigationUiDescriptionSet>(logicalTypeName, new NavigationUiDescriptionSet(displayName, iconResourceKey));
        }

        public NavigationUiDescriptionSet GetUiDescriptionSet(string key)
        {
            return _uiResourceRegistrar.GetUiDescriptionSet<NavigationUiDescriptionSet>(key);
        }
    }
}
