using System.Printing;

namespace VelnoLin.Presentation.Printing.Contracts
{
    /// <summary>
    /// Extensions methods for the <see cref="PageOrientation"/> enumeration.
    /// </summary>
    public static class PageOrientationExtensions
    {
        /// <summary>
        /// Return the .NET equivalent value for the specified <see cref="PageOrientation"/>.
        /// </summary>
        /// <param name="pageOrientation">A <see cref="PageOrientation"/> value.</param>
        public static System.Printing.PageOrientation ToDotNetPageOrientation(this PageOrientation pageOrientation)
        {
            switch (pageOrientation)
            {
                // Auto becomes Unknown, the System.Printing value that specifies no orientation.
                case PageOrientation.Auto:
                    return System.Printing.PageOrientation.Unknown;

                case PageOrientation.Portrait:
                    return System.Printing.PageOrientation.Portrait;

                // Landscape and any undefined value cast to the enum land here, so they print
                // landscape.
                default:
                    return System.Printing.PageOrientation.Landscape;
            }

        }
    }
}
