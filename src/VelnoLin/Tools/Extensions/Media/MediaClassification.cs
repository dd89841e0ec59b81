using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;


namespace VelnoLin.Tools.Extensions.Media
{
    /// <summary>
    /// Media classification related to the media category
    /// </summary>
    [Serializable]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum MediaClassification
    {
        /// <summary>
        /// Void is 0, the default value of an unset field.
        /// </summary>
        Void,

        /// <summary>
        /// JSON carries the names, but members have implicit values, so inserting one renumbers
        /// everything after it for any numeric storage.
        /// </summary>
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

        ExtraoralPhoto, ExtraoralPhotoStatus, ExtraoralVideo, 
        
        IntraoralXRay, IntraoralXRayStatus, IntraoralXRayBitewing, IntraoralXRayEndoSequence,  
        
        IntraoralPhoto, IntraoralPhotoStatus, IntraoralVideo, IntraoralVolume,

        Photo, 
        
        AcceptanceTest, ConstancyTest, Service,
        
        Planning,

        XRay,
        /// <summary>
        /// Shares the name CADCAM with MediaCategory, but the two enums are separate types with
        /// different values.
        /// </summary>
        CADCAM,

        // The descriptors of the exposure's viewset templates: the system templates' and those of the editor.
        Dental,
        ViewsetRadiographyProcessed,

        // The classifications of the devices by which the DICOM writer of the media storage chooses modality and SOP class.
        CBVT,
        GENERICPLUTODEVICEMULTICHANNELRAY,
        GENERICPLUTODEVICESINGLECHANNELRAY,
        IO3D,
        MESH,
        ORTHO2D,
        SIRONAPANORAMIC,
        SONICONVC150,
        THREESHAPE,
        UNDEFINED,
        X3D,
        XDIAGNOCAMImpression,
        XDIAGNOSTIX4D,
        XDIAGNOSTIX4DMONO,
        XGalileos,
        XHDI,
        XINTRAORAL,
        XOMNILABDUAL,
        XOPT,
        XOmnilab,
        XPANORAMIC,
        XPARTIAL,
        XPhoto,
        XPlain,
        XPlainPlattenImage,
        XPromFalZS1155,
        XSIROSCamCX,
        XSirius,
        XVISTA,
        XVistaCobone,
        XVistaHERASeries,
        XiTeroXperienceMono,
        XiTeroXperienceRGB,

        // The high-resolution single frames of a fluoroscopy, which carry no dose of their own.
        SingleFrameHighResolutionFluoro,

        // Media that came from outside, from a remote or another station, or whose kind is unknown: the patient
        // card offers no new order with them.
        External,
        Awarium,
        Remote,
        UnknownMultimedia,

        PhotoStimulableStorage,
        Scratchbox,
        Label,
        BitesWick,

        Model,
        CephVolume,
        FindingBase,
        ViewSet,
        File,
        PatientPicture,
        Document,
        Virtuo,
        PanoramaOverview,
        AWS,
        Evvovik,
        Video,
        ClinCheck,
        PanoramaSplitScreen,
        Dolphin3DReport,
        StructuredLight,
        RayXarm,
        MediaTag
    }
}
