using System.Printing;

namespace SIDEXISNG
{
    /// <summary>
    /// The descriptor of a paper size in the printer list: the name of its page media size.
    /// </summary>
    internal static class PageMediaSizeNameDescriptions
    {
        public static string GetDescription(PageMediaSizeName pageMediaSizeName)
        {
            return pageMediaSizeName.ToString();
        }
    }
}
