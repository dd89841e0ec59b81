/*
 * Mutable import record for one extension media. It holds its Guid, an optional new Guid and an
 * optional parent, and a descriptor given as a logical name, as full info or as both. It also
 * carries the file paths, creation time, file type and optional file and preview bytes.
 */
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos
{
	public class ExtensionMediaImportInfo
	{
		public Guid? NewGuid { get; set; }
		public Guid Guid { get; set; }
		public Guid? Parent { get; set; }
		public string? DescriptorLogicalName { get; set; }
		public MediaDescriptorImportInfo? DescriptorInfo { get; set; }
		public string Name { get; set; }
		public string OriginalFilePath { get; set; }
		public string OriginalPreviewFilePath { get; set; }
		public DateTime CreationTimeStamp { get; set; }
		public string FileType { get; set; }
		public byte[]? FileContent { get; set; }
		public byte[]? PreviewFileContent { get; set; }
	}
}
