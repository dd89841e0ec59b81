using System;
using System.Collections.Generic;

namespace Evvovik.Api.Planning.V4.MediaModelTypes
{
	/// <summary>
	/// Contains information about a projection media, which Sidexis has
	/// calculated by slicing a volume media. 
	/// </summary>
	public sealed class ProjectionMediaInfo : RasterImageMediaInfo
	{
		/// <summary>
		/// The parent volume is passed in directly; the other values go unchanged to the raster
		/// image base.
		/// </summary>
		internal ProjectionMediaInfo(VolumeMediaInfo parentMedia, Guid guid, string name,
			DateTime acquisitionOrImportTimeStamp, string descriptorLogicalName,
			IEnumerable<string> anatomicRegions, Guid patientGuid) :
				base(guid, name, acquisitionOrImportTimeStamp, descriptorLogicalName, anatomicRegions, patientGuid)
		{
			ParentMedia = parentMedia;
		}

		/// <summary>
		/// Gets information about the parent volume media of this media.
		/// </summary>
		public VolumeMediaInfo ParentMedia { get; private set; }
	}
}
