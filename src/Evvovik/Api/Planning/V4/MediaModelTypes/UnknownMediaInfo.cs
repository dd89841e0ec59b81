using System;
using System.Collections.Generic;

namespace Evvovik.Api.Planning.V4.MediaModelTypes
{
	/// <summary>
	/// Contains basic information about an unknown media type.
	/// </summary>
	public sealed class UnknownMediaInfo : MediaInfo
	{
		/// <summary>
		/// Used when the media type is not recognised; it carries only the base fields.
		/// </summary>
		internal UnknownMediaInfo(Guid guid, string name, DateTime acquisitionOrImportTimeStamp,
			string descriptorLogicalName, IEnumerable<string> anatomicRegions, Guid patientGuid)
				: base(guid, name, acquisitionOrImportTimeStamp, descriptorLogicalName, anatomicRegions, patientGuid)
		{
		}
	}
}
