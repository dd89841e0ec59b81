/*
 * Names identifying filters; the parameter classes return these from Name, so changing one changes
 * what identifies that filter.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.Filters
{
    public class FilterConstants
    {
        public const string NameClaheFilter = "CLAHEFilter";
        public const string NameMedianFilter = "MedianFilter";
        public const string NameUnsharpFilter = "UnsharpFilter";
    }
}
