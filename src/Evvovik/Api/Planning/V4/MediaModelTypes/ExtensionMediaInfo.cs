using System;
using System.Collections.Generic;

namespace Evvovik.Api.Planning.V4.MediaModelTypes
{
	/// <summary>
	/// Contains information about a media which has been derived by an extension.
	/// </summary>
	public sealed class ExtensionMediaInfo : MediaInfo
	{
		/// <summary>
		/// The parent may be any media type, not only a volume.
		/// </summary>
		internal ExtensionMediaInfo(MediaInfo parentMedia, Guid guid, string name,
			DateTime acquisitionOrImportTimeStamp, string descriptorLogicalName,
			IEnumerable<string> anatomicRegions, Guid patientGuid)
				: base(guid, name, acquisitionOrImportTimeStamp, descriptorLogicalName, anatomicRegions, patientGuid)
		{
			ParentMedia = parentMedia;
		}

		/// <summary>
		/// Gets information about the parent media of the media.
		/// </summary>
		public MediaInfo ParentMedia { get; private set; }
	}
}
