/*
 * Value-type import record of a media descriptor: logical name, category, classification, regions,
 * flags, optional icon bytes and localizations. Assigning it copies the fields, but copies share
 * the same DescriptorLocalizations list.
 */
using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos
{
	public struct MediaDescriptorImportInfo
	{
		public string LogicalName { get; set; }

		public MediaCategory Category { get; set; }

		public MediaClassification Classification { get; set; }

		public string DefaultAnatomicRegions { get; set; }

		public bool IsDisplayable { get; set; }

		public bool IsXRay { get; set; }

		public byte[]? Icon { get; set; }

		public string ClassicTakeType { get; set; }

		public IList<MediaDescriptorLocalizationImportInfo> DescriptorLocalizations { get; set; }
	}
}
