/*
 * Report kinds sit in numeric bands: 2D from 2, 3D from 10 and 3D DIN from 21; no member is zero.
 */
namespace Evvovik.Acquisition.Common.Defines
{
    public enum ReportTypes
    {
        Unknown = 1,
        TWOD_ACCEPTANCE,
        TWOD_CONSTANCY,
        THREED_ACCEPTANCE = 10,
        THREED_CONSTANCY,
        THREED_DIN_ACCEPTANCE = 21,
        THREED_DIN_CONSTANCY
    }
}
