/*
 * Moves a rectangle by an offset while keeping its swept path inside the given bounds. On each
 * axis, the offset is shortened by how far the path would overshoot.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Evvovik.Quatato.Visualization
{
    public static class RectExtensions
    {
        public static Rect MoveWithinBounds(this Rect that, Vector offset, Rect bounds)
        {
            Debug.Print("Ref ({0}, {1}, {2}, {3}) Offset ({4}, {5}) Right {6}", that.X, that.Y, that.Right, that.Bottom, offset.X, offset.Y, bounds.Right);

            // Example: sweeping x 0..10 by X = 15 spans x 0..25.
            var range = that.Sweep(offset);
            Rect intersection = range;
            intersection.Intersect(bounds);

            // A positive value is overshoot past the right edge, a negative one past the left
            // edge. With bounds x 0..20 the intersection is 0..20, giving 0 + 5 = 5, so the rect
            // moves 10 and ends at 10..20, flush with the right edge.
            var overshootRight = range.Left - intersection.Left + range.Right - intersection.Right;
            var overshootBottom = range.Top - intersection.Top + range.Bottom - intersection.Bottom;

            Rect newRect = that;
            // Only the offsets are set on a default identity Matrix, so this is a pure
            // translation.
            newRect.Transform(new Matrix
            {
                OffsetX = offset.X - overshootRight,
                OffsetY = offset.Y - overshootBottom,
            });

            if (overshootRight > 10)
            {
                Debug.Print("");
            }

            return newRect;
        }

        /// <summary>
        /// Smallest rect covering the rect both at its start and after the offset. Example:
        /// (0,0)-(10,10) with offset (5, -3) gives (0,-3)-(15,10).
        /// </summary>
        public static Rect Sweep(this Rect that, Vector offset)
        {
            return new Rect(new Point(that.Left + Math.Min(offset.X, 0),
                                      that.Top + Math.Min(offset.Y, 0)),
                            new Point(that.Right + Math.Max(offset.X, 0),
                                      that.Bottom + Math.Max(offset.Y, 0)));
        }
    }
}
