using System;
using System.Windows;

namespace Evvovik.Presentation.MediaManagement.Helper
{
    /// <summary>
    /// Helpers of the drag and drop of the media galleries.
    /// </summary>
    internal static class Utilities
    {
        /// <summary>
        /// True once the mouse has moved from where it was pressed by the system's minimum drag distance, in either
        /// direction: only then does a drag begin.
        /// </summary>
        public static bool IsMovementBigEnough(Point initialPosition, Point currentPosition)
        {
            return Math.Abs(currentPosition.X - initialPosition.X) >= SystemParameters.MinimumHorizontalDragDistance
                || Math.Abs(currentPosition.Y - initialPosition.Y) >= SystemParameters.MinimumVerticalDragDistance;
        }
    }
}
