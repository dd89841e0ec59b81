/*
 * Explicit, non-contiguous values start at 1, so zero, the default, names no member.
 */
namespace Evvovik.Acquisition.Common.DefinesCurrent
{

    public enum ReportTypes
    {
        Unknown = 1,
        TWOD_ACCEPTANCE = 2,
        TWOD_CONSTANCY = 3,
        THREED_ACCEPTANCE = 10,
        THREED_CONSTANCY = 11,
        THREED_DIN_ACCEPTANCE = 21,
        THREED_DIN_CONSTANCY = 22
    }
}
