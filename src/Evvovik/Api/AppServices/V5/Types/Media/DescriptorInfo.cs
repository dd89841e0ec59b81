/*
 * Describes a media type by logical name, classic take type code, and short and verbose names.
 */
namespace Evvovik.Api.AppServices.V5.Types.Media
{
    public class DescriptorInfo
    {
        public string LogicalName { get; set; }

        public string ClassicTakeType { get; set; }

        public string ShortName { get; set; }

        public string VerboseName { get; set; }
    }
}
