/*
 * Names the two sides, right and left, for the media timeline.
 */
namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    internal enum Position
    {
        Right,
        Left
    }
}
