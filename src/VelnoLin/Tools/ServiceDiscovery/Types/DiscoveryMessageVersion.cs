/*
 * Versions are numbered from 1, so a default value of 0 matches no member.
 */
namespace VelnoLin.Tools.ServiceDiscovery.Types
{
    public enum DiscoveryMessageVersion
    {
        V1 = 1,
        V2 = 2
    }
}
