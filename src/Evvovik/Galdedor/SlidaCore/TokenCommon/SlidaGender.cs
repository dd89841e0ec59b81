/*
 * Gender codes written into slida tokens, with fixed numeric values 0, 1 and 2.
 */
namespace Evvovik.Galdedor.SlidaCore.TokenCommon
{
    public enum SlidaGender
    {
        Unknown = 0,
        Male = 1,
        Female = 2
    }
}
