/*
 * Enumerates a single member, DSHub, a name that LegacyInterfaces also lists.
 */
namespace VelnoLin.Business.Model.Contracts.LegacyInterfaces
{
    public enum DiscontinuedLegacyInterfaces
    {
        DSHub,
    }
}
