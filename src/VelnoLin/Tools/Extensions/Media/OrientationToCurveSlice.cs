/*
 * Has three values; Unset comes last, so default(OrientationToCurveSlice) is Tsa, not Unset.
 */
namespace VelnoLin.Tools.Extensions.Media
{
    public enum OrientationToCurveSlice
    {
        Tsa,
        Lsa,
        Unset
    }
}
