/*
 * Value-type record of one culture code with its short and verbose names.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos
{
	public struct MediaDescriptorLocalizationImportInfo
	{
		public string CultureCode { get; set; }

		public string ShortName { get; set; }

		public string VerboseName { get; set; }

	}
}
