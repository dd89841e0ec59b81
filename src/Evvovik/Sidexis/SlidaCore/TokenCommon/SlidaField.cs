/*
 * Holds one shared default field value, initially an empty string.
 */
namespace Evvovik.Sidexis.SlidaCore.TokenCommon
{
    public static class SlidaField
    {
        public static string defaultValue = string.Empty;
    }
}
