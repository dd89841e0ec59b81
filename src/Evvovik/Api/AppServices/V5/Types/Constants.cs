/*
 * Groups five fixed two-letter string codes, one per X-ray take type, as compile-time constants
 * copied into any caller that uses them.
 */
namespace Evvovik.Api.AppServices.V5.Types
{
    public class Constants
    {
        public const string ClassicTakeType_XrayIntraoral = "XI";
        public const string ClassicTakeType_XrayVolume = "XV";
        public const string ClassicTakeType_XrayExtraoralCeph = "XC";
        public const string ClassicTakeType_XrayExtraoralPanorama = "XP";
        public const string ClassicTakeType_XrayExtraoralSagital = "XS";
    }
}
