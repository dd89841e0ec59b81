/*
 * Read-only contracts that describe how a medium was acquired. IAcquisitionInfo gathers the parts:
 * general device and exposure data, volume-specific spatial and material data, orientation
 * markers, auto correction, frame configuration, filter parameters and exposure meter readings.
 * Two gateways locate this data for a medium, each accepting either a loaded media model or a bare
 * media Guid. The patch gateway also writes an AcquisitionInfoPatch back.
 */
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Types;
using System;
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.Acquisition
{
    public interface IAcquisitionInfo
    {
        IGeneralAcquisitionInfo General { get; }

        IVolumeSpecificAcquisitionInfo VolumeSpecific { get; }

        IList<IOrientationMarker> OrientationMarkers { get; }

        AutoCorrModel AutoCorr { get; }

        IMediaFrameConfiguration MediaFrameConfiguration { get; }

        IFilterHandle DataFilterParameters { get; }

        IExposureMeterInfo ExposureMeterInfo { get; }
    }

    public interface IAcquisitionInfoGateway
    {
        /// <summary>
        /// Both overloads reach the same kind of source, one from a loaded model and one from a
        /// media Guid.
        /// </summary>
        IAcquisitionInfoSource TryGetAcquisitionInfoSource(IMediaBaseModel mediaBaseModel);
        IAcquisitionInfoSource TryGetAcquisitionInfoSource(Guid mediaGuid);
    }

    public interface IAcquisitionInfoPatchGateway
    {
        AcquisitionInfoPatch TryLoadAcquisitionInfoPatch(IMediaBaseModel mediaBaseModel);

        AcquisitionInfoPatch TryLoadAcquisitionInfoPatch(Guid mediaGuid);

        /// <summary>
        /// Patches load by model or by Guid, but storing takes only a model.
        /// </summary>
        void StorePatch(IMediaBaseModel mediaBaseModel, AcquisitionInfoPatch acquisitionInfoPatch);
    }

    public interface IAdditionalDeviceInfo
    {
        string Tag { get; }
        string Value { get; }
    }

    /// <summary>
    /// Four plain doubles; nothing in the contract orders Low, Optimum and High or ties Value to
    /// them.
    /// </summary>
    public interface IExposureMeterInfo
    {
        double Low { get; }

        double High { get; }

        double Optimum { get; }

        double Value { get; }
    }

    public interface IGeneralAcquisitionInfo
    {
        /// <summary>
        /// Every member here is either nullable or a string, so an implementation can leave an
        /// unknown acquisition detail unset instead of reporting a default.
        /// </summary>
        DateTime? AcquisitionDateTime { get; }

        string Producer { get; }

        double? ImageAreaDoseProduct { get; }

        int? ExposureTime { get; }

        int? XRayTubeCurrent { get; }

        double? XRayTubeVoltage { get; }

        string TakeType { get; }

        string Region { get; }

        string CameraSerial { get; }

        int? TripodPosition { get; }

        TempleWidthEnum? TempleWidth { get; }

        int? ForheadBrace { get; }
        int? SequenceID { get; }

        JawFormEnum? JawForm { get; }

        string AcquisitionDriver { get; }

        string Hardware { get; }

        bool? AcquisitionWasInterrupted { get; }

        string DeviceSerial { get; }

        string SoftwareVersion { get; }

        string ImageProcessingSoftwareVersion { get; }

        string TubeSerial { get; }

        string DiaphragmSerial { get; }

        bool? ConstantZoom { get; }

        bool? SuppressArtifacts { get; }
    }

    public interface IMaterialInformation
    {
        string DeveloperReadableName { get; }
        float AttenuationAt50KeV { get; }
        ushort Mean { get; }
        /// <summary>
        /// Sigma is optional, while Mean is always present as an unsigned 16-bit value.
        /// </summary>
        float? Sigma { get; }
    }

    public interface IOrientationMarker
    {
        /// <summary>
        /// Offset is a 2D WPF vector, paired with an Alignment2D logical placement.
        /// </summary>
        System.Windows.Vector Offset { get; }

        Alignment2D LogicalPosition { get; }

        string LRMark { get; }

        bool IsBurnedIn { get; }
    }

    public interface ISimpleMaterialInformation
    {
        /// <summary>
        /// The only settable member among these acquisition contracts.
        /// </summary>
        int StructureOffset { get; set; }
    }

    public interface ISpatialInformation
    {
        System.Windows.Media.Media3D.Vector3D? RotationCenter { get; }

        System.Windows.Media.Media3D.Vector3D? IncisalPoint { get; }

        System.Windows.Media.Media3D.Vector3D? Origin { get; }
    }

    public interface IVolumeSpecificAcquisitionInfo
    {
        ISpatialInformation SpatialInformation { get; }

        ISimpleMaterialInformation SimpleMaterialInformation { get; }

        /// <summary>
        /// Exposed as a concrete mutable List, unlike the IList used for orientation markers.
        /// </summary>
        List<IMaterialInformation> MaterialInformation { get; }

        /// <summary>
        /// Panorama regions keyed by string name.
        /// </summary>
        Dictionary<string, VelnoLin.Business.MediaManagement.Contracts.BaseTypes.PanoramaRegion> NamedPanoramaRegions { get; }

        Pose3D HeadPose { get; }
    }
}
