/*
 * Holds the data shapes of the media API: descriptions of stored media, the metadata sent when a
 * raster image or a volume is acquired or attached, and the replies to those calls.
 * RasterImageAcquisitionInfo and RasterImageAttachInfo each bundle an ImageHeader, a
 * GeneralAcquisitionInfo, an OrientationMarker and an optional AutoCorrAcquisitionInfo. Their
 * Assert methods reject a missing header, general info or marker. VolumeAcquisitionInfo bundles a
 * VolumeHeader, GeneralAcquisitionInfo, SpatialInformation and optional SimpleMaterialInformation,
 * but has no such check. Upload replies carry only a URL, while acquired replies return a
 * MediaInfo summary together with the patient; DescriptorLogicalNames gathers dotted descriptor
 * strings, many of which extend a shorter one as a prefix.
 */
using System;

namespace Evvovik.Api.AppServices.V2.Types.Media
{
    /// <summary>
    /// Member values run 0 to 3 in declaration order, so inserting or reordering members changes
    /// the number of every later member wherever the enum travels as a number.
    /// </summary>
    public enum PixelFormat { Gray16, Bgr24, Bgra32, Bgr32 }

    /// <summary>
    /// Used only as the nullable GeneralAcquisitionInfo.TempleWidth, where null means no value was
    /// given.
    /// </summary>
    public enum TempleWidthEnum { Small, Medium, Large }

    /// <summary>
    /// Used only as the nullable GeneralAcquisitionInfo.JawForm, where null means no value was
    /// given.
    /// </summary>
    public enum JawFormEnum { Regular, Pointed, Angular }

    /// <summary>
    /// Being const, each value is copied into the compiled code of every assembly that reads it, so
    /// a changed string takes effect elsewhere only after those assemblies are rebuilt. Values join
    /// segments with dots, and many are the prefix of longer ones, as "XRay2D" is of
    /// "XRay2D.Intraoral", which is of "XRay2D.Intraoral.Endo".
    /// </summary>
    public static class DescriptorLogicalNames
    {
        // all media
        public const string Scan = "Scan";

        // all xray
        public const string XRay2D_Scan = "XRay2D.Scan";
        public const string XRay3D_Scan = "XRay3D.Scan";

        /// <summary>
        /// Stands apart from the projection group below, whose values all start with
        /// "XRay3D.Projection".
        /// </summary>
        public const string XRay3D_Volume = "XRay3D.Volume";

        // FS Group
        public const string FS_Scan = "FS.Scan";
        public const string FS_Projection = "FS.Projection";
        public const string FS_Surface = "FS.Surface";
        public const string FS_TextureSequence = "FS.TextureSequence";
        public const string FS_Mesh = "FS.Mesh";

        // X-Ray 3D Projections
        public const string XRay3D_Projection = "XRay3D.Projection";
        /// <summary>
        /// Every constant from here through XRay3D_Projection_PA is this value plus a further
        /// segment, and the TDI entry goes one level deeper, under Panorama.
        /// </summary>
        public const string XRay3D_Projection_Panorama = "XRay3D.Projection.Panorama";
        public const string XRay3D_Projection_Panorama_TDI = "XRay3D.Projection.Panorama.TDI";
        public const string XRay3D_Projection_Transversal = "XRay3D.Projection.Transversal";
        public const string XRay3D_Projection_Longitudinal = "XRay3D.Projection.Longitudinal";
        public const string XRay3D_Projection_Axial = "XRay3D.Projection.Axial";
        public const string XRay3D_Projection_Coronal = "XRay3D.Projection.Coronal";
        public const string XRay3D_Projection_Sagittal = "XRay3D.Projection.Sagittal";
        public const string XRay3D_Projection_Lateral = "XRay3D.Projection.Lateral";
        public const string XRay3D_Projection_AP = "XRay3D.Projection.AP";
        public const string XRay3D_Projection_PA = "XRay3D.Projection.PA";

        // X-Ray 2D Projections
        public const string XRay2D_Intraoral = "XRay2D.Intraoral";
        /// <summary>
        /// These extend XRay2D_Intraoral, while the extraoral entries below have no bare
        /// "XRay2D.Extraoral" constant of their own.
        /// </summary>
        public const string XRay2D_Intraoral_Endo = "XRay2D.Intraoral.Endo";
        public const string XRay2D_Intraoral_Bitewing = "XRay2D.Intraoral.Bitewing";
        public const string XRay2D_Intraoral_PhotoStatus = "XRay2D.Intraoral.PhotoStatus";
        public const string XRay2D_Extraoral_Panorama = "XRay2D.Extraoral.Panorama";
        public const string XRay2D_Extraoral_Projection = "XRay2D.Extraoral.Projection";
        public const string XRay2D_Extraoral_Ceph = "XRay2D.Extraoral.Ceph";
        public const string XRay2D_Extraoral_Transversal = "XRay2D.Extraoral.Transversal";
        /// <summary>
        /// The bare top segment, which also prefixes XRay2D_Scan and each XRay2D projection value.
        /// </summary>
        public const string XRay2D = "XRay2D";

        // single image
        public const string Image2D_Intraoral = "Image2D.Intraoral";
        public const string Image2D_Intraoral_PhotoStatus = "Image2D.Intraoral.PhotoStatus";

        /// <summary>
        /// The value ends in upper-case "CADCAM" while the member says Cadcam, so case-sensitive
        /// comparisons must use this constant rather than a string built from the member name.
        /// </summary>
        public const string Image2D_Intraoral_Cadcam = "Image2D.Intraoral.CADCAM";
        public const string Image2D_Extraoral = "Image2D.Extraoral";
        public const string Image2D_Extraoral_PhotoStatus = "Image2D.Extraoral.PhotoStatus";
        /// <summary>
        /// Bare prefix of the Image2D values above and of Image2D_ColorPhoto below.
        /// </summary>
        public const string Image2D = "Image2D";

        //Color 
        public const string Image2D_ColorPhoto = "Image2D.ColorPhoto";

        //impact Media
        public const string Mesh_Implant = "Mesh.Implant";
        public const string Mesh_Intraoral = "Mesh.Intraoral";

        //Facescan
        public const string FF_Scan = "FF.Scan";

        //Legacy Viewset
        public const string Viewset = "Viewset";
        /// <summary>
        /// Each legacy viewset value is "Viewset." followed by a group path;
        /// Viewset.XRay2D.Intraoral, for example, repeats XRay2D_Intraoral's value after that
        /// prefix.
        /// </summary>
        public const string Viewset_XRay2D_Intraoral = "Viewset.XRay2D.Intraoral";
        public const string Viewset_XRay2D_Extraoral = "Viewset.XRay2D.Extraoral";
        public const string Viewset_XRay3D_Extraoral = "Viewset.XRay3D.Extraoral";
        public const string Viewset_Image2D = "Viewset.Image2D";
    }

    /// <summary>
    /// Summary of one stored media item, returned as RasterImageSummary or VolumeSummary by the
    /// acquired replies at the end of this file.
    /// </summary>
    public class MediaInfo
    {
        public Guid Id { get; set; }
        public Int64 ContainerHash { get; set; }
        public string Name { get; set; }
        public DateTime CreationTimeStamp { get; set; }
        public DescriptorInfo Descriptor { get; set; }
        public bool IsXRay { get; set; }
        /// <summary>
        /// These regions belong to the media as a whole; each FindingInfo carries its own region
        /// list.
        /// </summary>
        public string[] AnatomicRegions { get; set; }
        public FindingInfo[] Findings { get; set; }
        /// <summary>
        /// The three links are plain strings, so nothing here checks that they are well-formed
        /// URLs.
        /// </summary>
        public string PreviewImageUrl { get; set; }
        public string Url { get; set; }
        public string AcquisitionInfoUrl { get; set; }
    }

    /// <summary>
    /// Also used as OrderInfo.OrderMediaType, so changing it alters order replies too.
    /// </summary>
    public class DescriptorInfo
    {
        public string LogicalName { get; set; }
        public string ClassicTakeType { get; set; }
    }

    /// <summary>
    /// One finding on a media item, with its own timestamp apart from the media's
    /// CreationTimeStamp.
    /// </summary>
    public class FindingInfo
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string[] AnatomicRegions { get; set; }
        public DateTime CreationTimeStamp { get; set; }
    }

    /// <summary>
    /// Members are lower-case, unlike most enums here, and ToString or any name-based serialization
    /// yields them exactly so.
    /// </summary>
    public enum MediaFormat { preview, png, jpg, tiff}

    /// <summary>
    /// Shared by both raster infos, the volume info and AccumulatedAcquisitionInfo, so a field
    /// added here reaches all four. Every value field is nullable and every string may be null, so
    /// a missing reading is stored as null rather than zero.
    /// </summary>
    public class GeneralAcquisitionInfo
    {
        /// <summary>
        /// Nullable, unlike the non-nullable CreationTime of the raster attach info and the
        /// MediaInfo timestamp.
        /// </summary>
        public DateTime? AcquisitionDateTime { get; set; }
        public string Hardware { get; set; }
        public string DeviceDriverSoftwareVersion { get; set; }
        public string DeviceFirmwareVersion { get; set; }
        public string ImageProcessingSoftwareVersion { get; set; }
        public string TakeType { get; set; }
        public string Region { get; set; }
        /// <summary>
        /// No units are fixed by this type for the dose, time, current and voltage readings; null
        /// means not recorded.
        /// </summary>
        public double? ImageAreaDoseProduct { get; set; }
        public int? ExposureTime { get; set; }
        public int? XRayTubeCurrent { get; set; }
        public double? XRayTubeVoltage { get; set; }         
        public int? TripodPosition {get;set;}
        public TempleWidthEnum? TempleWidth { get; set; }
        public int? ForheadBrace { get; set; }
        public JawFormEnum? JawForm { get; set; }
        public int? SequenceId {get; set;}
        public string CameraSerial { get; set; }
        /// <summary>
        /// Three-valued: null means unknown, which is distinct from false.
        /// </summary>
        public bool? AcquisitionWasInterrupted { get; set; }
        public string DeviceSerial { get; set; }
        public string TubeSerial { get; set; }
        public string DiaphragmSerial { get; set; }
    }

    /// <summary>
    /// Describes the raw pixel buffer; Stride is stored beside PixelWidth and PixelFormat, and
    /// nothing here derives it from them or checks it against them.
    /// </summary>
    public class ImageHeader
    {
        public int PixelWidth { get; set; }
        public int PixelHeight { get; set; }
        public PixelFormat PixelFormat { get; set; }
        public int Stride { get; set; }
        /// <summary>
        /// Physical sizes are optional and set per axis, so X and Y may differ or one may be
        /// missing.
        /// </summary>
        public double? PhysicalPixelSizeX { get; set; }
        public double? PhysicalPixelSizeY { get; set; }
    }

    /// <summary>
    /// Metadata for attaching a raster image without the patient, order and descriptor fields of
    /// RasterImageAcquisitionInfo; it names the media and the requesting station instead.
    /// </summary>
    public class RasterImageAttachInfo
    {
        /// <summary>
        /// Lets object initializers and serializers that need a parameterless constructor build the
        /// object; Assert is then the only check on the required parts.
        /// </summary>
        public RasterImageAttachInfo() { }

        /// <summary>
        /// The parameters take generalAcquisitionInfo before orientationMarker, so positional
        /// callers must follow that order; only autoCorrAcquisitionInfo is optional and defaults to
        /// null.
        /// </summary>
        public RasterImageAttachInfo(bool wasTriggeredByUser, string requestingStationName, string mediaName,
            DateTime creationTime, ImageHeader imageHeader, GeneralAcquisitionInfo generalAcquisitionInfo,
            OrientationMarker orientationMarker, AutoCorrAcquisitionInfo autoCorrAcquisitionInfo = null)
        {
            // The assignments copy references without checks, so null arguments are accepted here
            // and are caught only when Assert runs.
            WasTriggeredByUser = wasTriggeredByUser;
            RequestingStationName = requestingStationName;
            MediaName = mediaName;
            CreationTime = creationTime;
            ImageHeader = imageHeader;
            OrientationMarker = orientationMarker;
            GeneralAcquisitionInfo = generalAcquisitionInfo;
            AutoCorrAcquisitionInfo = autoCorrAcquisitionInfo;
        }

        public bool WasTriggeredByUser { get; set; }
        public string RequestingStationName { get; set; }

        public string MediaName { get; set; }
        public DateTime CreationTime { get; set; }
        public ImageHeader ImageHeader { get; set; }
        public GeneralAcquisitionInfo GeneralAcquisitionInfo { get; set; }
        public AutoCorrAcquisitionInfo AutoCorrAcquisitionInfo { get; set; }
        public OrientationMarker OrientationMarker { get; set; }

        /// <summary>
        /// Checks the header, general info and marker in that order and throws on the first null
        /// one. AutoCorrAcquisitionInfo and the name strings are never checked, so they may stay
        /// unset.
        /// </summary>
        public void Assert()
        {
            AssertNotNull(ImageHeader, "ImageHeader");
            AssertNotNull(GeneralAcquisitionInfo, "GeneralAcquisitionInfo");
            AssertNotNull(OrientationMarker, "OrientationMarker");
        }

        private static void AssertNotNull(object value, string name)
        {
            if (value == null)
            {
                // This throws a plain System.Exception, so callers catching ArgumentNullException
                // or ArgumentException will not catch it. The message is the given name plus "
                // must not be null.", for example "ImageHeader must not be null."
                throw new Exception(name + " must not be null.");
            }
        }
    }

    /// <summary>
    /// Optional in both constructors that take it, where it defaults to null.
    /// </summary>
    public class AutoCorrAcquisitionInfo
    {
        public double AutoCal { get; set; }
    }

    /// <summary>
    /// LogicalPosition is a non-nullable enum, so a marker created without setting it reads as
    /// TopLeft, the zero member.
    /// </summary>
    public class OrientationMarker
    {
        public string LRMark { get; set; }

        public Alignment2D LogicalPosition { get; set; }
    }


    /// <summary>
    /// Where the orientation marker stands in the image; an Extend member stretches along that edge.
    /// </summary>
    public enum Alignment2D
    {
        /// <summary>
        /// There are four members per row, so the value is row times four plus column: BottomRight
        /// is 2 × 4 + 2 = 10, and the Extend members end the rows at 3, 7 and 11.
        /// </summary>
        TopLeft, TopCenter, TopRight, TopExtend,
        CenterLeft, Center, CenterRight, CenterExtend,
        BottomLeft, BottomCenter, BottomRight, BottomExtend
    }

    /// <summary>
    /// A mutable reference type: one instance assigned to two SpatialInformation points is shared,
    /// so changing its X, Y or Z changes both.
    /// </summary>
    public class Vector3D
    {
        /// <summary>
        /// The only constructor takes all three coordinates; there is no parameterless one.
        /// </summary>
        public Vector3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }

    /// <summary>
    /// Voxel counts and sizes of a volume, and its bits per voxel (stored and used).
    /// </summary>
    public class VolumeHeader
    {
        public int VoxelCountX { get; set; }
        public int VoxelCountY { get; set; }
        public int VoxelCountZ { get; set; }
        public double VoxelSizeX { get; set; }
        public double VoxelSizeY { get; set; }
        public double VoxelSizeZ { get; set; }
        /// <summary>
        /// Both bit counts are set independently; nothing here derives one from the other.
        /// </summary>
        public int BitsPerVoxel { get; set; }
        public int DataBitsPerVoxel { get; set; }
    }

    public class SimpleMaterialInformation
    {
        /// <summary>
        /// A plain int, so an object created without setting it carries 0.
        /// </summary>
        public int StructureOffset { get; set; }
    }

    /// <summary>
    /// Each point is a separate nullable reference, so any of the three may be missing.
    /// </summary>
    public class SpatialInformation
    {
        public Vector3D RotationCenter { get; set; }

        public Vector3D IncisalPoint { get; set; }

        public Vector3D Origin { get; set; }

    }

    /// <summary>
    /// Joins the raster parts (general info, AutoCorrAcquisitionInfo, marker) with the volume parts
    /// (spatial and material info). It has no constructor or Assert, so any of them may be null.
    /// </summary>
    public class AccumulatedAcquisitionInfo
    {
        public GeneralAcquisitionInfo GeneralAcquisitionInfo { get; set; }
        public AutoCorrAcquisitionInfo AutoCorrAcquisitionInfo { get; set; }
        public OrientationMarker OrientationMarker { get; set; }
        public SpatialInformation SpatialInformation { get; set; }
        public SimpleMaterialInformation SimpleMaterialInformation { get; set; }
    }

    /// <summary>
    /// Acquisition request for a raster image: patient, order and descriptor fields plus the same
    /// header, general info, marker and optional AutoCorrAcquisitionInfo as the attach info.
    /// </summary>
    public class RasterImageAcquisitionInfo
    {
        public RasterImageAcquisitionInfo() {}

        /// <summary>
        /// As in the attach info, generalAcquisitionInfo precedes orientationMarker in the
        /// parameter list, and only autoCorrAcquisitionInfo has a default.
        /// </summary>
        public RasterImageAcquisitionInfo(
            Guid? patient,
            string mediaStoragePathWhenNoPatientIsGiven,
            string scanDescriptor,
            string imageDescriptor,
            Guid? orderId,
            bool wasTriggeredByUser,
            bool isBillingRelevant,
            ImageHeader imageHeader,
            GeneralAcquisitionInfo generalAcquisitionInfo,
            OrientationMarker orientationMarker,
            AutoCorrAcquisitionInfo autoCorrAcquisitionInfo = null)
        {
            Patient = patient;
            MediaStoragePathWhenNoPatientIsGiven = mediaStoragePathWhenNoPatientIsGiven;
            ScanDescriptor = scanDescriptor;
            ImageDescriptor = imageDescriptor;
            OrderId = orderId;
            WasTriggeredByUser = wasTriggeredByUser;
            IsBillingRelevant = isBillingRelevant;
            ImageHeader = imageHeader;
            OrientationMarker = orientationMarker;
            GeneralAcquisitionInfo = generalAcquisitionInfo;
            AutoCorrAcquisitionInfo = autoCorrAcquisitionInfo;
        }

        /// <summary>
        /// Nullable here but not in VolumeAcquisitionInfo, and a separate storage path string
        /// travels alongside; nothing in this type requires either of the two to be set.
        /// </summary>
        public Guid? Patient { get; set; }
        public string MediaStoragePathWhenNoPatientIsGiven { get; set; }
        /// <summary>
        /// The descriptors are free strings; nothing here checks them against
        /// DescriptorLogicalNames.
        /// </summary>
        public string ScanDescriptor { get; set; }
        public string ImageDescriptor { get; set; }
        public Guid? OrderId { get; set; }
        public bool WasTriggeredByUser { get; set; }
        public bool IsBillingRelevant { get; set; }
        public ImageHeader ImageHeader { get; set; }
        public GeneralAcquisitionInfo GeneralAcquisitionInfo { get; set; }
        public AutoCorrAcquisitionInfo AutoCorrAcquisitionInfo { get; set; }
        public OrientationMarker OrientationMarker { get; set; }

        /// <summary>
        /// Same checks in the same order as RasterImageAttachInfo.Assert, using its own copy of the
        /// helper; the patient, order and descriptor fields are not validated.
        /// </summary>
        public void Assert()
        {
            AssertNotNull(ImageHeader, "ImageHeader");
            AssertNotNull(GeneralAcquisitionInfo, "GeneralAcquisitionInfo");
            AssertNotNull(OrientationMarker, "OrientationMarker");
        }

        private static void AssertNotNull(object value, string name)
        {
            if (value == null)
            {
                throw new Exception(name + " must not be null.");
            }
        }
    }

    /// <summary>
    /// Volume counterpart of the raster acquisition info, with no orientation marker, no
    /// AutoCorrAcquisitionInfo and no Assert method, so none of its parts are checked here.
    /// </summary>
    public class VolumeAcquisitionInfo
    {
        public VolumeAcquisitionInfo() {}

        /// <summary>
        /// Only simpleMaterialInformation has a default; volumeHeader, generalAcquisitionInfo and
        /// spatialInformation must be passed, though null is still accepted.
        /// </summary>
        public VolumeAcquisitionInfo(
            Guid patient, string scanDescriptor, string volumeDescriptor, Guid? orderId, bool wasTriggeredByUser, bool isBillingRelevant,
            VolumeHeader volumeHeader, GeneralAcquisitionInfo generalAcquisitionInfo, SpatialInformation spatialInformation,
            SimpleMaterialInformation simpleMaterialInformation = null)
        {
            Patient = patient;
            ScanDescriptor = scanDescriptor;
            VolumeDescriptor = volumeDescriptor;
            OrderId = orderId;
            WasTriggeredByUser = wasTriggeredByUser;
            IsBillingRelevant = isBillingRelevant;
            VolumeHeader = volumeHeader;
            GeneralAcquisitionInfo = generalAcquisitionInfo;
            SpatialInformation = spatialInformation;
            SimpleMaterialInformation = simpleMaterialInformation;
        }

        /// <summary>
        /// A non-nullable Guid, so an object built with the parameterless constructor carries
        /// Guid.Empty until set.
        /// </summary>
        public Guid Patient { get; set; }
        public string ScanDescriptor { get; set; }
        public string VolumeDescriptor { get; set; }
        public Guid? OrderId { get; set; }
        public bool WasTriggeredByUser { get; set; }
        public bool IsBillingRelevant { get; set; }
        public VolumeHeader VolumeHeader { get; set; }
        public GeneralAcquisitionInfo GeneralAcquisitionInfo { get; set; }
        public SpatialInformation SpatialInformation { get; set; }
        public SimpleMaterialInformation SimpleMaterialInformation { get; set; }
    }

    /// <summary>
    /// Reply holding only the URL the raster data is uploaded to; the volume reply below has the
    /// same shape.
    /// </summary>
    public class RasterImageUploadInfo
    {
        public string UploadUrl { get; set; }
    }

    public class VolumeUploadInfo
    {
        public string UploadUrl { get; set; }
    }

    /// <summary>
    /// Reply after an acquisition: the scan's Guid, the media summary and the patient, with
    /// PatientInfo reached through the sibling Patient namespace.
    /// </summary>
    public class RasterImageAcquiredInfo
    {
        public Guid ScanGuid { get; set; }
        public MediaInfo RasterImageSummary { get; set; }
        public Patient.PatientInfo PatientInfo { get; set; }
    }

    public class VolumeAcquiredInfo
    {
        public Guid ScanGuid { get; set; }
        public MediaInfo VolumeSummary { get; set; }
        public Patient.PatientInfo PatientInfo { get; set; }
    }
}
