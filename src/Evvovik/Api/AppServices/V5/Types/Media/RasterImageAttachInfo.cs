/*
 * Carries what is needed to attach a raster image: trigger flag, requesting station, media name,
 * creation time, header, acquisition details, orientation and optional auto-correction data.
 * Unlike the acquisition variant it has no patient, descriptors, regions or processing hints.
 */
using System;

namespace Evvovik.Api.AppServices.V5.Types.Media
{
    public class RasterImageAttachInfo
    {
        public RasterImageAttachInfo()
        {}

        /// <summary>
        /// Copies arguments as given with no null handling; only the auto-correction data is
        /// optional.
        /// </summary>
        public RasterImageAttachInfo(bool wasTriggeredByUser, string requestingStationName, string mediaName, DateTime creationTime, ImageHeader imageHeader, GeneralAcquisitionInfo generalAcquisitionInfo, OrientationMarker orientationMarker, AutoCorrAcquisitionInfo autoCorrAcquisitionInfo = null)
        {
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
        /// Requires the same three blocks as RasterImageAcquisitionInfo.Assert, in the same order,
        /// throwing a plain Exception that names the first null one; AutoCorrAcquisitionInfo may
        /// stay null.
        /// </summary>
        public void Assert()
        {
            AssertNotNull(ImageHeader, nameof(ImageHeader));
            AssertNotNull(GeneralAcquisitionInfo, nameof(GeneralAcquisitionInfo));
            AssertNotNull(OrientationMarker, nameof(OrientationMarker));
        }

        private static void AssertNotNull(object value, string name)
        {
            if (value == null)
            {
                throw new Exception(name + " must not be null.");
            }
        }
    }
}
