using System;
using System.Collections.Generic;

namespace Evvovik.Api.Planning.V4.MediaModelTypes
{
	/// <summary>
	/// Contains basic information about a volume; the projections made from it name it as their
	/// parent.
	/// </summary>
	public sealed class VolumeMediaInfo : MediaInfo
	{
		internal VolumeMediaInfo(Guid guid, string name, DateTime acquisitionOrImportTimeStamp,
			string descriptorLogicalName, IEnumerable<string> anatomicRegions, Guid patientGuid)
				: base(guid, name, acquisitionOrImportTimeStamp, descriptorLogicalName, anatomicRegions, patientGuid)
		{
		}
	}
}
