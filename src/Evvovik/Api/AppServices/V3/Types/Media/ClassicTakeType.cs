namespace Evvovik.Api.AppServices.V3.Types.Media
{
    /// <summary>
    /// The take types a V3 device accepts. The V3 service stores them as the two-letter codes of
    /// the classic take order types (Ceph XC, Pan XP, Intraoral XI, Volume XV, Unknown X?); the V5
    /// service reads stored codes back into the type that writes each code.
    /// </summary>
    public enum ClassicTakeType
    {
        Ceph,
        Pan,
        Intraoral,
        Volume,
        Unknown
    }
}
