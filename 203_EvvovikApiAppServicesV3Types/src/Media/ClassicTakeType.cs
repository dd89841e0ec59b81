namespace Evvovik.Api.AppServices.V3.Types.Media
{
    /// <summary>
    /// The take types a V3 device accepts. The V3 service stores them as the two-letter codes of
    /// the classic take order types (Ceph XI, Pan XP, Intraoral XS, Volume XV, Unknown XC); the V5
    /// service reads stored codes back under the image names, each the same value as the type
    /// that writes its code.
    /// </summary>
    public enum ClassicTakeType
    {
        Ceph,
        Pan,
        Intraoral,
        Volume,
        Unknown,
        TijImage = Ceph,
        TipImage = Pan,
        TisImage = Intraoral,
        TileImage = Volume,
        TicImage = Unknown
    }
}
