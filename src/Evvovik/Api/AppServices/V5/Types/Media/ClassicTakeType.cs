/*
 * Five take types with numbers 0 to 4. EnumMember supplies two-letter codes, such as XP for
 * XrayExtraoralPanorama, to serializers that honour it.
 */
using System.Runtime.Serialization;

namespace Evvovik.Api.AppServices.V5.Types.Media
{
    public enum ClassicTakeType
    {
        [EnumMember(Value = "XI")]
        XrayIntraoral,
        [EnumMember(Value = "XV")]
        XrayVolume,
        [EnumMember(Value = "XC")]
        XrayExtraoralCeph,
        [EnumMember(Value = "XP")]
        XrayExtraoralPanorama,
        [EnumMember(Value = "XS")]
        XrayExtraoralSagital
    }
}
