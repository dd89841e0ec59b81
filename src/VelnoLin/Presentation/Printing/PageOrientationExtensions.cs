using System.Printing;

namespace VelnoLin.Presentation.Printing
{
    internal static class PageOrientationExtensions
    {
        /// <summary>
        /// Maps the contracts orientation onto the System.Printing enum of the same name.
        /// </summary>
        public static PageOrientation ToPageOrientation(this Contracts.PageOrientation pageOrientation)
        {
            if (pageOrientation == Contracts.PageOrientation.Auto)
                return PageOrientation.Unknown;

            if (pageOrientation == Contracts.PageOrientation.Portrait)
                return PageOrientation.Portrait;

            // Every value other than Auto and Portrait falls through to Landscape, including
            // any member added to the contracts enum later.
            return PageOrientation.Landscape;
        }
    }
}
