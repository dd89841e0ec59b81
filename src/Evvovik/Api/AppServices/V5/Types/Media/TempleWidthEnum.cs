/*
 * Three sizes numbered Small 0, Medium 1 and Large 2; the default is Small.
 */
namespace Evvovik.Api.AppServices.V5.Types.Media
{
    public enum TempleWidthEnum
    {
        Small,
        Medium,
        Large
    }
}
