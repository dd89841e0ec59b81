using System;

namespace Evvovik.Api.Planning.V4.MediaModelTypes
{
	/// <summary>
	/// Contains information about the acquisition of a raster image media.
	/// </summary>
	public class RasterImageAcquisitionInfo : AcquisitionInfo
	{
		/// <summary>
		/// Produces an instance with all fields null, returned when acquisition data is missing.
		/// </summary>
		internal RasterImageAcquisitionInfo()
		{
		}

		internal RasterImageAcquisitionInfo(string deviceTypeId, string deviceSoftwareVersion, DateTime? acquisitionTimeStamp)
			: base(deviceTypeId, deviceSoftwareVersion, acquisitionTimeStamp)
		{
		}
	}
}
