/*
 * Marks raster image media without adding data of its own; every field passes straight to
 * MediaInfo, and ProjectionMediaInfo derives from it.
 */
using System;
using System.Collections.Generic;

namespace Evvovik.Api.Planning.V4.MediaModelTypes
{
	/// <summary>
	/// Contains information about a raster image media.
	/// </summary>
	public class RasterImageMediaInfo : MediaInfo
	{
		/// <summary>
		/// Internal, so only this assembly can create instances; no argument is checked here.
		/// </summary>
		internal RasterImageMediaInfo(Guid guid, string name, DateTime acquisitionOrImportTimeStamp,
			string descriptorLogicalName, IEnumerable<string> anatomicRegions, Guid patientGuid)
			: base(guid, name, acquisitionOrImportTimeStamp, descriptorLogicalName, anatomicRegions, patientGuid)
		{
		}
	}
}
