using System;
using System.Windows.Media.Media3D;

namespace Evvovik.Api.Planning.V4.MediaModelTypes
{
	/// <summary>
	/// Contains information about the acquisition of a volume media.
	/// </summary>
	public class VolumeAcquisitionInfo : AcquisitionInfo
	{
		/// <summary>
		/// Produces an instance whose fields, including both points, stay null.
		/// </summary>
		internal VolumeAcquisitionInfo()
		{
		}

		/// <summary>
		/// Both points are nullable, so a volume can carry device data without arch curve points.
		/// </summary>
		internal VolumeAcquisitionInfo(string deviceTypeId, string deviceSoftwareVersion,
			DateTime? acquisitionTimeStamp, Vector3D? incisalPoint, Vector3D? origin)
			: base(deviceTypeId, deviceSoftwareVersion, acquisitionTimeStamp)
		{
			IncisalPoint = incisalPoint;
			Origin = origin;
		}

		/// <summary>
		/// Gets a value indicating the horizontal arch curve incisal point (in patient mm coordinates).
		/// </summary>
		public Vector3D? IncisalPoint { get; private set; }

		/// <summary>
		/// Gets a value indicating the horizontal arch curve center point (in patient mm coordinates).
		/// </summary>
		public Vector3D? Origin { get; private set; }
	}
}
