/*
 * Lists the property name strings used when reading and writing data on the data endpoints,
 * grouped by endpoint in the comments. Several identifiers differ from their stored strings, and
 * two identifiers share one string. When matching data, go by the string value rather than the
 * identifier.
 */
namespace Evvovik.SidexisXGStub.RenbeDex
{
    public static class SidexisPropertyNames
    {
        // investigation, volume, and study data endpoint
        public const string DataCount = "DataCount";
        public const string DataBlob = "Data";
        public const string Name = "Name";
        public const string Parent = "Parent";
        public const string NgTypeId = "NGTypeID";
        public const string NgVolumeType = "NGVolumeType";
        public const string BitsPerPixel = "BitsPerPixel";
        public const string Width = "Width";
        public const string Height = "Height";
        public const string NGDBID = "NGDBID";
        public const string Tmp = "Tmp";

        // patient data endpoint
        public const string PatientGuid = "PatientGuid";

        // XG
        public const string Dentist = "NGDentist";

        // study data endpoint
        public const string CreationDate = "CreationTimeStamp";

        // volume and study data endpoint
        public const string DescriptorLogicalName = "DescriptorLogicalName";
        public const string DescriptorNGTypeId = "DescriptorNGTypeId";
        public const string DescriptorShortName = "DescriptorShortName";
        public const string DescriptorVerboseName = "DescriptorVerboseName";
        /// <summary>
        /// The stored string is "DescriptorTakeType", without "Classic".
        /// </summary>
        public const string DescriptorClassicTakeType = "DescriptorTakeType";

        public const string DescriptorCategory = "DescriptorCategory";
        /// <summary>
        /// This holds the same string as NgVolumeType, so both identifiers address the same
        /// property.
        /// </summary>
        public const string VolumeType = "NGVolumeType";


        // data endpoint
        public const string MetaDataKey = "MDKey";
        public const string MetaDataGuid = "MDGuid";
        public const string MetaDataContent = "MDContent";

        public const string NGDataDescription = "NGDataDescription";

        // for VOLplaner - EXT44
        public const string Format = "Format";

        public const string PluginId = "NGPluginID";

        public const string Origin = "Origin";

        /// <summary>
        /// The identifier is abbreviated; the stored string is "NGDevicePluginData".
        /// </summary>
        public const string NGDevPIData = "NGDevicePluginData";

        public const string NGPostProcessing = "NGPostProcessing";

        public const string NGDoseValues = "NGDoseValues";

        public const string NGTypeVerbose = "NGTypeVerbose";

        public const string NGRescueProps = "NGRescueProps";

        /// <summary>
        /// This value drops the identifier's NG prefix, and so do the names down to NGDDObjectName.
        /// </summary>
        public const string NGFindingsData = "FindingsData";

        public const string NGImplantPlanData = "ImplantPlanData";

        public const string NGCadCamProjectContent = "CadCamProjectContent";

        public const string NGCadCamContent = "CadCamContent";

        public const string NGDDObjectName = "DDObjectName";
        public const string NGOrientation = "NGOrientation";
        public const string NGSeriesPosition = "NGSeriesPosition";
        public const string NGState = "NGState";
        public const string NGDeleted = "NGDeleted";

        /// <summary>
        /// From here on the names are mutable static fields rather than constants. They cannot be
        /// used as case labels or attribute arguments, and any code can reassign them.
        /// </summary>
        public static string NGGender = "NGGender";
        public static string NGPregnant = "NGPregnant";
        public static string NGExternalIDTechn = "NGExternalIDTechn";
        public static string NGResponsible = "NGResponsible";
        public static string NGRequestReason = "NGRequestReason";
        public static string NGRequestID = "NGRequestID";

        public static string Image = "Image";
        public static string Make = "Make";
        public static string HW = "HW";
        public static string SW = "SW";
        public static string XRayParam = "XRayParam";
        public static string Site = "Site";
    }
}
