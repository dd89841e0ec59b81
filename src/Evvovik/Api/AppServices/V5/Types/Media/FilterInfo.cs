/*
 * Pairs a filter key with a single parameter held as a string.
 */
namespace Evvovik.Api.AppServices.V5.Types.Media
{
    public class FilterInfo
    {
        public string FilterKey { get; set; }

        public string FilterParameter { get; set; }
    }
}
