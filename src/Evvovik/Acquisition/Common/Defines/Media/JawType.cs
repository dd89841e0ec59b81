namespace Evvovik.Acquisition.Common.Defines.Media
{
    /// <summary>
    /// Enumeration for all available jaw shapes
    /// </summary>
    public enum JawType
    {
        /// <summary>
        /// UNKNOWN is 0 and so is the default. The other entries follow the pattern shape times
        /// size: N, U and V each in small, medium and large. This ordering is relied on if values
        /// are computed arithmetically.
        /// </summary>
        UNKNOWN,
        SHAPE_N_SMALL,
        SHAPE_N_MEDIUM,
        SHAPE_N_LARGE,
        SHAPE_U_SMALL,
        SHAPE_U_MEDIUM,
        SHAPE_U_LARGE,
        SHAPE_V_SMALL,
        SHAPE_V_MEDIUM,
        SHAPE_V_LARGE
    }
}
