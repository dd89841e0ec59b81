/*
 * Device and acquisition details of a volume. The parameterless constructor leaves every property
 * null, and the timestamp is nullable even when the full constructor is used.
 */
using System;

namespace Evvovik.Api.Planning.V3.MediaModelTypes
{
    public class VolumeAcquisitionInfo
    {
        internal VolumeAcquisitionInfo()
        {
        }
        
        internal VolumeAcquisitionInfo(string deviceTypeId, string deviceSoftwareVersion, DateTime? acquisitionTimeStamp)
        {
            DeviceTypeId = deviceTypeId;
            DeviceSoftwareVersion = deviceSoftwareVersion;
            AcquisitionTimeStamp = acquisitionTimeStamp;
        }

        public string DeviceTypeId { get; private set; }

        public string DeviceSoftwareVersion { get; private set; }

        public DateTime? AcquisitionTimeStamp { get; private set; }
    }
}
