using VelnoLin.Tools.Extensions.Media;

namespace Evvovik.Sidexis.Presentation.Common.Contracts.MediaWorkspaceNavigation
{
    /// <summary>
    /// The display name and icon of a workspace kind in the media workspace navigation; it has no icon brush.
    /// </summary>
    public class NavigationUiDescriptionSet : UiDescriptionSet
    {
        public NavigationUiDescriptionSet(string displayName, string iconResourceKey)
            : base(iconResourceKey, null, displayName)
        {
        }
    }
}
