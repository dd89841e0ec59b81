/*
 * Classifies media in one flat enum of 32 members with implicit values 0 to 31; Void is 0 and is
 * therefore also the default value.
 */
using System;

namespace Evvovik.Acquisition.Common.Defines.Media
{
    /// <summary>
    /// Values follow declaration order, so inserting or reordering members renumbers every later
    /// one; for example, Planning would move off 31 and any stored numeric value would then name a
    /// different member.
    /// </summary>
    public enum MediaClassification
    {
        Void,
        ExtraoralXRay,
        ExtraoralXRayOPG,
        ExtraoralXRayCeph,
        ExtraoralXRayCephLateral,
        ExtraoralXRayCephAP,
        ExtraoralXRayCephPA,
        ExtraoralXRayTransversal,
        ExtraoralXRayLongitudinal,
        ExtraoralXRayAxial,
        ExtraoralXRayCoronal,
        ExtraoralXRaySaggital,
        ExtraoralXRayBitewing,
        ExtraoralXRayTMJ,
        ExtraoralXRaySinus,
        ExtraoralXRayVolume,
        ExtraoralMRVolume,
        ExtraoralPhoto,
        ExtraoralPhotoStatus,
        ExtraoralVideo,
        IntraoralXRay,
        IntraoralXRayStatus,
        IntraoralXRayBitewing,
        IntraoralXRayEndoSequence,
        IntraoralPhoto,
        IntraoralPhotoStatus,
        IntraoralVideo,
        Photo,
        AcceptanceTest,
        ConstancyTest,
        Service,
        Planning
    }
}
