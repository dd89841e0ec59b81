/*
 * Holds CoverflowMirrorControl elements as a 3D collection; adds nothing else.
 */
namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    public class TimelineMirrorContainer : UiElement3DCollection<CoverflowMirrorControl>
    {
    }
}
