namespace Evvovik.Api.AppServices.V3.Types.Media
{
    /// <summary>
    /// Single offset describing material structure.
    /// </summary>
    public class SimpleMaterialInformation
    {
        public int StructureOffset { get; set; }
    }
}
