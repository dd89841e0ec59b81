namespace Evvovik.MediaStorage.RawConvert
{
    using System.Collections.Generic;
    using System.Linq;

    using VelnoLin.Business.MediaManagement.Acquisition;
    using VelnoLin.Business.MediaManagement.Contracts;
    using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
    using VelnoLin.Business.MediaManagement.Contracts.Filters;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
    using VelnoLin.Tools.Types;

    /// <summary>
    /// <para>Provides extensions</para> to convert between legacy acquisition information type <see cref="AcquisitionInfoS42"/> and <see cref="IAcquisitionInfo"/>.
    /// </summary>
    public static class AcquisitionInfoS42Converter
    {
        /// <summary>
        /// <para>Creates <see cref="IAcquisitionInfo"/> from <see cref="AcquisitionInfoS42"/>.</para>
        /// </summary>
        /// <param name="acquisitionInfoS42">Acquisition information of legacy type <see cref="AcquisitionInfoS42"/>.</param>
        /// <param name="isReimport"><c>True</c> if the imported data are reimported into the database, i.e. from an export, e.g. to a time sharing webhosting system.</param>
        /// <returns>Acquisition information of type <see cref="IAcquisitionInfo"/>.</returns>
        public static IAcquisitionInfo ConvertToAcquisitionInfo(this AcquisitionInfoS42 acquisitionInfoS42, bool isReimport)
        {
            // Builds the general part first; its take type and region come from the legacy take
            // type and region via SetClassicTakeType, not from a separate field.
            var generalAcquisitionInfo = BuildGeneralAcquisitionInfo(acquisitionInfoS42);

            // The reimport flag is passed on as the markers' burned-in flag, so markers from a
            // reimported export are treated as already burned into the pixels.
            var validOrientationMarkers = GetValidOrientationMarkers(acquisitionInfoS42, isReimport);

            // Only the auto calibration value is carried over from the legacy record; the other
            // correction model fields are filled with fixed defaults (1, no values, empty
            // strings).
            var autoCorrModel = new AutoCorrModel(1, new int[0], string.Empty, string.Empty, string.Empty, acquisitionInfoS42.AutoCal, string.Empty);

            var spatialInformation = BuildSpatialInformation(acquisitionInfoS42);

            var materialInformation = BuildMaterialInformation(acquisitionInfoS42);

            // The volume block is created only when at least one of spatial or material
            // information exists; with neither, the result holds null rather than an empty volume
            // object.
            var volumeSpecificAcquisitionInfo = spatialInformation == null && materialInformation == null
                                                    ? null
                                                    : new VolumeSpecificAcquisitionInfo(spatialInformation, materialInformation);

            // On reimport the stored filters, brightness and contrast are ignored and a default
            // frame configuration is used instead.
            var mediaFrameConfiguration = isReimport ? new MediaFrameConfiguration() : BuildMediaFrameConfiguration(acquisitionInfoS42);

            var exposureMeterInfo = BuildExposureMeterInfo(acquisitionInfoS42);

            // The fifth argument is always null here; the legacy record supplies nothing for it.
            IAcquisitionInfo acquisitionInfo = new AcquisitionInfo(
                generalAcquisitionInfo,
                mediaFrameConfiguration,
                validOrientationMarkers,
                autoCorrModel,
                null,
                volumeSpecificAcquisitionInfo,
                exposureMeterInfo);
            return acquisitionInfo;
        }

        /// <summary>
        /// Evaluates the legacy acquisition information provided regarding orientation markers.
        /// </summary>
        /// <param name="acquisitionInfoS42">Acquisition information of legacy type <see cref="AcquisitionInfoS42"/>.</param>
        /// <param name="isBurnedIn"><c>True</c> if the data are from an imported session.</param>
        /// <returns>Collection of valid orientation markers or empty list.</returns>
        private static IList<IOrientationMarker> GetValidOrientationMarkers(AcquisitionInfoS42 acquisitionInfoS42, bool isBurnedIn)
        {
            var orientationMarkers = acquisitionInfoS42.OrientationMarker;
            // A marker needs both a non-blank LR mark and a known logical position; a null marker,
            // a blank mark or an Unknown position all yield an empty list.
            if (string.IsNullOrWhiteSpace(orientationMarkers?.LRMark) || orientationMarkers.LogicalPosition == Alignment2D.Undefined)
            {
                return new IOrientationMarker[] { };
            }

            // At most one marker is produced, because the legacy record holds a single marker.
            return new[] { ToInternalMarker(orientationMarkers, isBurnedIn) };
        }

        /// <summary>
        /// <para>Initializes the <see cref="MediaFrameConfiguration"/> class instance with provided filters and image processing parameters.</para>
        /// </summary>
        /// <param name="acquisitionInfoS42">Acquisition information of legacy type <see cref="AcquisitionInfoS42"/>.</param>
        /// <returns>The media frame configuration.</returns>
        private static IMediaFrameConfiguration BuildMediaFrameConfiguration(AcquisitionInfoS42 acquisitionInfoS42)
        {
            // Assumes ImageProcessingHints and its FilterInfos are present; this path is skipped
            // on reimport. Filter order is kept as stored.
            var mediaFrameConfiguration = new MediaFrameConfiguration(
                acquisitionInfoS42.ImageProcessingHints.FilterInfos.Select(CreateFilterHandleByFilterInfo).ToList(),
                null,
                acquisitionInfoS42.ImageProcessingHints.Brightness,
                acquisitionInfoS42.ImageProcessingHints.Contrast,
                false);
            return mediaFrameConfiguration;
        }

        /// <summary>
        /// Gets the filter handle.
        /// </summary>
        /// <param name="filterInfo">The filter information.</param>
        /// <returns>Plausible filter handle.</returns>
        private static IFilterHandle CreateFilterHandleByFilterInfo(FilterInfoS42 filterInfo)
        {
            // The three known keys map to typed parameter objects that start from defaults, so
            // their stored FilterParameter is not carried over. Any other key keeps its key and
            // parameter in a generic handle.
            switch (filterInfo.FilterKey)
            {
                case "UnsharpFilter":
                    return new UnsharpFilterParameters();
                case "CLAHEFilter":
                    return new ClaHeFilterParameters();
                case "MedianFilter":
                    return new MedianFilterParameters();
                default:
                    return new GenericFilterHandle(filterInfo.FilterKey, filterInfo.FilterParameter);
            }
        }

        /// <summary>
        /// Builds the material information for the current volume data.
        /// </summary>
        /// <param name="acquisitionInfoS42">Acquisition information of legacy type <see cref="AcquisitionInfoS42"/>.</param>
        /// <returns>Material information.</returns>
        private static ISimpleMaterialInformation BuildMaterialInformation(AcquisitionInfoS42 acquisitionInfoS42)
        {
            // Without a structure offset there is no material information, so the caller can leave
            // out the volume block.
            if (!acquisitionInfoS42.StructureOffset.HasValue)
            {
                return null;
            }

            return new SimpleMaterialInformation { StructureOffset = acquisitionInfoS42.StructureOffset.Value };
        }

        /// <summary>
        /// Build the exposure information.
        /// </summary>
        /// <param name="acquisitionInfoS42">Acquisition information of legacy type <see cref="AcquisitionInfoS42"/>.</param>
        /// <returns>New instance of <see cref="IExposureMeterInfo"/> or null.</returns>
        private static IExposureMeterInfo BuildExposureMeterInfo(AcquisitionInfoS42 acquisitionInfoS42)
        {
            var exposureQuality = acquisitionInfoS42.ExposureQuality;
            // A missing exposure quality gives a null meter info, not one filled with zeros.
            if (exposureQuality == null)
            {
                return null;
            }

            // Argument order is low, high, optimum, value.
            return new ExposureMeterInfo(exposureQuality.Low, exposureQuality.High, exposureQuality.Optimum, exposureQuality.Value);
        }

        /// <summary>
        /// Builds the spatial information for the current sensor and base volume data.
        /// </summary>
        /// <param name="acquisitionInfoS42">Acquisition information of legacy type <see cref="AcquisitionInfoS42"/>.</param>
        /// <returns>Spatial information.</returns>
        private static ISpatialInformation BuildSpatialInformation(AcquisitionInfoS42 acquisitionInfoS42)
        {
            // Spatial information is created if any one of the three points is set; points that
            // are not set stay null inside it.
            if (!acquisitionInfoS42.RotationCenter.HasValue && !acquisitionInfoS42.IncisalPoint.HasValue && !acquisitionInfoS42.Origin.HasValue)
            {
                return null;
            }

            return new SpatialInformation
                       {
                           RotationCenter = acquisitionInfoS42.RotationCenter,
                           IncisalPoint = acquisitionInfoS42.IncisalPoint,
                           Origin = acquisitionInfoS42.Origin
                       };
        }

        /// <summary>
        /// Creates an <see cref="IGeneralAcquisitionInfo"/> instance from data of the specified <see cref="AcquisitionInfoS42"/> instance.
        /// </summary>
        /// <param name="acquisitionInfoS42">AcquisitionInfoS42 instance to copy data from.</param>
        /// <returns>New <see cref="IGeneralAcquisitionInfo"/> instance.</returns>
        private static GeneralAcquisitionInfo BuildGeneralAcquisitionInfo(AcquisitionInfoS42 acquisitionInfoS42)
        {
            var generalAcquisitionInfo = new GeneralAcquisitionInfo
            {
                AcquisitionDateTime = acquisitionInfoS42.AcquisitionDateTime,
                Hardware = acquisitionInfoS42.Hardware,
                Producer = acquisitionInfoS42.Vendor,
                AcquisitionDriver = acquisitionInfoS42.AcquisitionDriver,
                ImageAreaDoseProduct = acquisitionInfoS42.ImageAreaDoseProduct,
                ExposureTime = acquisitionInfoS42.ExposureTime,
                XRayTubeCurrent = acquisitionInfoS42.XRayTubeCurrent,
                XRayTubeVoltage = acquisitionInfoS42.XRayTubeVoltage,
                TripodPosition = acquisitionInfoS42.TripodPosition,
                ForheadBrace = acquisitionInfoS42.ForheadBrace * 1000,
                TempleWidth = acquisitionInfoS42.TempleWidth,
                JawForm = acquisitionInfoS42.JawForm,
                SequenceID = acquisitionInfoS42.SequenceID,
                CameraSerial = acquisitionInfoS42.CameraSerial,
                AcquisitionWasInterrupted = acquisitionInfoS42.AcquisitionWasInterrupted,
                DeviceSerial = acquisitionInfoS42.DeviceSerial,
                SoftwareVersion = acquisitionInfoS42.SoftwareVersion,
                ImageProcessingSoftwareVersion = acquisitionInfoS42.ImageProcessingSoftwareVersion,
                TubeSerial = acquisitionInfoS42.TubeSerial,
                DiaphragmSerial = acquisitionInfoS42.DiaphragmSerial,
            };
            // Must run after the initializer because it sets the take type from both the legacy
            // take type and the region.
            generalAcquisitionInfo.SetClassicTakeType(acquisitionInfoS42.TakeType, acquisitionInfoS42.Region);
            return generalAcquisitionInfo;
        }

        /// <summary>
        /// Converts the S4.1/LR marker to S4.2/internal marker.
        /// </summary>
        /// <param name="orientationMarkerS41">The orientation marker in S4.1 format.</param>
        /// <param name="isBurnedIn">True, if the marker is burned in.</param>
        /// <returns>Orientation marker as internal type.</returns>
        private static IOrientationMarker ToInternalMarker(OrientationMarkerS41 orientationMarkerS41, bool isBurnedIn)
        {
            return new OrientationMarker
                       {
                           IsBurnedIn = isBurnedIn, LogicalPosition = orientationMarkerS41.LogicalPosition, LRMark = orientationMarkerS41.LRMark
                       };
        }
    }
}
