/*
 * Describes one codec file format by a Guid key, a display name and one extension string, all set
 * in the constructor and privately settable only.
 */
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport
{
	public class CodecFileFormat
	{
		public CodecFileFormat(Guid key, string displayName, string supportedFormatExtension)
		{
			Key = key;
			DisplayName = displayName;
			SupportedFormatExtension = supportedFormatExtension;
		}

		public Guid Key { get; private set; }

		public string DisplayName { get; private set; }

		public string SupportedFormatExtension { get; private set; }
	}
}
