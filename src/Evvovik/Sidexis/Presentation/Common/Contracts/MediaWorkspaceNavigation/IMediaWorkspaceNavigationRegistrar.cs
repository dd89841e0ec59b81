using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

namespace Evvovik.Sidexis.Presentation.Common.Contracts.MediaWorkspaceNavigation
{
    /// <summary>
    /// Registers a workspace kind, by its logical type name, for the media workspace navigation, and gives back its
    /// name and icon.
    /// </summary>
    public interface IMediaWorkspaceNavigationRegistrar
    {
        void RegisterWorkspaceForMediaWorkspaceNavigation(string logicalTypeName, WorkspaceCategoryInfo categoryInfo, string displayName, string iconResourceKey);

        /// <summary>
        /// The name and icon registered under the logical type name.
        /// </summary>
        NavigationUiDescriptionSet GetUiDescriptionSet(string key);
    }
}
