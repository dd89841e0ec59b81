/*
 * Names a media descriptor in one culture, given by culture code, with short and verbose names.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts
{
    public class MediaDescriptorLocalizationImExport
    {
        public string CultureCode { get; set; }

        public string ShortName { get; set; }

        public string VerboseName { get; set; }
    }
}
