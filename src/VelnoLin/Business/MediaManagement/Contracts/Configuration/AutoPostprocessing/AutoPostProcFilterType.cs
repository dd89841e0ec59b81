/*
 * Lists filter kinds and image categories for automatic postprocessing, with None and Unknown as
 * fallbacks.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.Configuration.AutoPostprocessing
{
    public enum AutoPostProcFilterType
    {
        None,
        Clahe,
        WWE,
        Median
    }

    public enum AutoPostProcImageType
    {
        XI,
        XP,
        XC,
        XS,
        Unknown
    }
}
