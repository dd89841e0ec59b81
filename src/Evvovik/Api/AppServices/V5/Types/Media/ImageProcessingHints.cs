/*
 * Holds optional brightness and contrast plus applied filters; the constructor starts FilterInfos
 * as an empty array, so it is non-null unless set to null.
 */
namespace Evvovik.Api.AppServices.V5.Types.Media
{
    public class ImageProcessingHints
    {
        public ImageProcessingHints()
        {
            FilterInfos = new FilterInfo[0];
        }

        public double? Brightness { get; set; }

        public double? Contrast { get; set; }

        public FilterInfo[] FilterInfos { get; set; }
    }
}
