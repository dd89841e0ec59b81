namespace Evvovik.Acquisition.Common.Defines.Media
{
    /// <summary>
    /// Six format values numbered 0 to 5; BIT_8 is the default.
    /// </summary>
    public enum SIMFormat
    {
        BIT_8, BIT_12, BIT_16, BIT_32, HALF_FLOAT, FLOAT_FORMAT
    }

}
