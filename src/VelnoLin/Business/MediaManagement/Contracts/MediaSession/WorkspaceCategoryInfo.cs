/*
 * Adds a phase key to the shared UI description; the display name comes first here but is passed
 * last to the base.
 */
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    public class WorkspaceCategoryInfo : UiDescriptionSet
    {
        public WorkspaceCategoryInfo(string displayName, string iconResourceKey, string iconBrushResourceKey, string phaseKey)
            : base(iconResourceKey, iconBrushResourceKey, displayName)
        {
            PhaseKey = phaseKey;
        }

        public string PhaseKey { get; private set; }
    }
}
