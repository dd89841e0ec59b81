/*
 * Enumerations that classify stored media by broad kind and by finer clinical or technical
 * classification. StringEnumConverter makes Json.NET write and read them as member names rather
 * than numbers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VelnoLin.Tools.Extensions.Media
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum MediaCategory
    {
        /// <summary>
        /// No explicit values are given, so each member's number is its position, starting at 0.
        /// JSON uses names, but inserting or reordering members changes any stored numeric values.
        /// </summary>
        RasterImage ,
        VectorImage ,
        Scan ,
        Volume ,
        VolumeSequence ,
        Extension ,
        Mesh ,
        TextureSequence ,
        Report ,
        VideoSequence,
        Audio ,
        Protocol ,
        Documentation ,
        Blob ,
        Surface,
        Order ,
        CADCAM,
    };

    [JsonConverter(typeof(StringEnumConverter))]
    public enum MediaClassification
    { 
        /// <summary>
        /// Void comes first, so it is the value 0 that an unset MediaClassification field holds.
        /// </summary>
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
        ExtraoralXRaySagittal,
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
        IntraoralVolume,
        Photo,
        AcceptanceTest,
        ConstancyTest,
        Service,
        Planning,
        XRay,
        /// <summary>
        /// CADCAM here is a separate member from MediaCategory.CADCAM, with its own numeric value.
        /// </summary>
        CADCAM
    }
}
