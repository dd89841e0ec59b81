using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Evvovik.Business.MediaDisplay.MediaTemplate
{
    /// <summary>
    /// Packs item sizes into rows of rects and fits the packed rows into the free space of a zone.
    /// </summary>
    internal static class LayoutMath
    {
        /// <summary>
        /// Places an item to the right of the last rect of the last row; an item that would reach past the
        /// available width starts a new row below the tallest rect of the rows before it.
        /// </summary>
        public static void ArrangeItem(List<List<Rect>> rows, Size itemSize, Size availableSize)
        {
            var row = rows[rows.Count - 1];
            var x = row.Count > 0 ? row[row.Count - 1].Right : 0d;
            if (row.Count > 0 && availableSize.Width < x + itemSize.Width)
            {
                row = new List<Rect>();
                rows.Add(row);
                x = 0d;
            }
            var y = rows.Take(rows.Count - 1).SelectMany(r => r).Select(r => r.Bottom).DefaultIfEmpty(0d).Max();
            row.Add(new Rect(x, y, itemSize.Width, itemSize.Height));
        }

        /// <summary>
        /// Scales all rects by one factor so that the packed rows fill the available size, and centers each row
        /// in the available width.
        /// </summary>
        public static void FitItemsToFreeSpace(List<List<Rect>> rows, Size availableSize)
        {
            var all = rows.SelectMany(r => r).ToList();
            if (all.Count == 0)
                return;

            var width = all.Max(r => r.Right);
            var height = all.Max(r => r.Bottom);
            if (width <= 0 || height <= 0)
                return;

            var factor = Math.Min(availableSize.Width / width, availableSize.Height / height);
            foreach (var row in rows)
            {
                var rowWidth = row.Count > 0 ? row[row.Count - 1].Right * factor : 0d;
                var offset = Math.Max(0, (availableSize.Width - rowWidth) / 2);
                for (var i = 0; i < row.Count; i++)
                {
                    var r = row[i];
                    row[i] = new Rect(r.X * factor + offset, r.Y * factor, r.Width * factor, r.Height * factor);
                }
            }
        }
    }
}
