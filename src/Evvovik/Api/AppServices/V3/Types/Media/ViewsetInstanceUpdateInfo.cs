namespace Evvovik.Api.AppServices.V3.Types.Media
{
    /// <summary>
    /// Box changes; the flag asks for regions to follow images that change places.
    /// </summary>
    public class ViewsetInstanceUpdateInfo
    {
        public bool AdaptAnatomicRegionsOfSwappedImages { get; set; }

        public ViewboxInstanceUpdateInfo[] Viewboxes { get; set; }
    }
}
