using System;

namespace Evvovik.Api.Planning.V4.MediaModelTypes
{
	/// <summary>
	/// Base class containing information about the acquisition of a media.
	/// </summary>
	public class AcquisitionInfo
	{
		/// <summary>
		/// Used when no acquisition data is available; every property then stays null.
		/// </summary>
		internal AcquisitionInfo()
		{
		}

		/// <summary>
		/// Any of the three values may be null; nothing here validates them.
		/// </summary>
		internal AcquisitionInfo(string deviceTypeId, string deviceSoftwareVersion, DateTime? acquisitionTimeStamp)
		{
			DeviceTypeId = deviceTypeId;
			DeviceSoftwareVersion = deviceSoftwareVersion;
			AcquisitionTimeStamp = acquisitionTimeStamp;
		}

		/// <summary>
		/// Gets a value indicating the device type id of the acquisition device. 
		/// </summary>
		public string DeviceTypeId { get; private set; }

		/// <summary>
		/// Gets a value indicating the software version of the acquisition device.
		/// </summary>
		public string DeviceSoftwareVersion { get; private set; }

		/// <summary>
		/// Gets a value indicating the timestamp of the acquisition in local time of the target system.
		/// </summary>
		public DateTime? AcquisitionTimeStamp { get; private set; }
	}
}
