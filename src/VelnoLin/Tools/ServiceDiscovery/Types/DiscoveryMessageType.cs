/*
 * Lists the kinds of discovery message; Undefined is zero, so it is the default.
 */
namespace VelnoLin.Tools.ServiceDiscovery.Types
{
    public enum DiscoveryMessageType
    {
        Undefined,
        Search,
        Announcement,
        StartUp,
        ShutDown
    }
}
