/*
 * Holds a single integer structure offset, which reads zero when never set.
 */
namespace Evvovik.Api.AppServices.V5.Types.Media
{
    public class SimpleMaterialInformation
    {
        public int StructureOffset { get; set; }
    }
}
