/*
 * Gives FenterixEvent a named, non-generic form that carries VideoCardCapabilityCheckedEventArgs.
 */
using VelnoLin.Tools.Extensions.Events.VideoCard;

namespace VelnoLin.Tools.Extensions.Events
{
    /// <summary>
    /// Adds no members, so all behavior comes from the generic base.
    /// </summary>
    public class VideoCardCapabilityCheckedEvent : FenterixEvent<VideoCardCapabilityCheckedEventArgs> { }
}
