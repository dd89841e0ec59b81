using System;

namespace Evvovik.Api.AppServices.V3.Types.Media
{
    /// <summary>
    /// Volume upload metadata; which nulls are allowed depends on the constructor.
    /// </summary>
    public class VolumeAcquisitionInfo
    {
        public VolumeAcquisitionInfo()
        {}

        /// <summary>
        /// The simple-material parameters are optional; header, acquisition and spatial
        /// data are not checked here.
        /// </summary>
        public VolumeAcquisitionInfo(Guid? patient, string mediaStoragePathWhenNoPatientIsGiven, string scanDescriptor,
            string volumeDescriptor, Guid? orderId, bool wasTriggeredByUser,
            bool isBillingRelevant, string[] anatomicRegions, VolumeHeader volumeHeader, GeneralAcquisitionInfo generalAcquisitionInfo,
            SpatialInformation spatialInformation, SimpleMaterialInformation simpleMaterialInformation = null)
        {
            // When null, MediaStoragePathWhenNoPatientIsGiven gives where to store the volume.
            Patient = patient;
            MediaStoragePathWhenNoPatientIsGiven = mediaStoragePathWhenNoPatientIsGiven;
            ScanDescriptor = scanDescriptor;
            VolumeDescriptor = volumeDescriptor;
            OrderId = orderId;
            WasTriggeredByUser = wasTriggeredByUser;
            IsBillingRelevant = isBillingRelevant;
            // Null becomes an empty array, so AnatomicRegions is never null after this
            // constructor.
            AnatomicRegions = anatomicRegions ?? new string[0];
            VolumeHeader = volumeHeader;
            GeneralAcquisitionInfo = generalAcquisitionInfo;
            SpatialInformation = spatialInformation;
            // May stay null.
            SimpleMaterialInformation = simpleMaterialInformation;
        }

        public Guid? Patient { get; set; }

        public string MediaStoragePathWhenNoPatientIsGiven { get; set; }

        public string ScanDescriptor { get; set; }

        public string VolumeDescriptor { get; set; }

        public Guid? OrderId { get; set; }

        public bool WasTriggeredByUser { get; set; }

        public bool IsBillingRelevant { get; set; }

        public string[] AnatomicRegions { get; set; }

        public VolumeHeader VolumeHeader { get; set; }

        public GeneralAcquisitionInfo GeneralAcquisitionInfo { get; set; }

        public SpatialInformation SpatialInformation { get; set; }

        public SimpleMaterialInformation SimpleMaterialInformation { get; set; }
    }
}
