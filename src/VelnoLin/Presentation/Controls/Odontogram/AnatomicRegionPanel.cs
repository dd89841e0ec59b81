/*
 * Lays out list box items whose content is an IAnatomicRegion in two rows: quadrant 1 then
 * quadrant 2 from left to right on top, and quadrant 4 then quadrant 3 below. MeasureOverride and
 * ArrangeOverride each sort the children into quadrant lists on their own, using the quadrant
 * number taken from the region's logical name. Arrange relies on the DesiredSize values that
 * measure produced. Row height is the tallest desired height among the ListBoxItem children, and
 * the panel is as wide as its wider row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using VelnoLin.Business.Model.Contracts;

namespace VelnoLin.Presentation.Controls.Odontogram
{
	public class AnatomicRegionPanel : Panel
	{
		protected override Size MeasureOverride(Size availableSize)
		{
			base.MeasureOverride(availableSize);
			var q1 = new List<ListBoxItem>();
			var q2 = new List<ListBoxItem>();
			var q3 = new List<ListBoxItem>();
			var q4 = new List<ListBoxItem>();
			// This is a deferred query, so each later enumeration reads Children again.
			IEnumerable<ListBoxItem> items = Children.OfType<ListBoxItem>();
			foreach (ListBoxItem item in items)
			{
				var region = item.Content as IAnatomicRegion;
				if (region == null)
				{
					continue;
				}
				int quadrantIndex = region.LogicalName.GetToothQuadrantNumber();
				switch (quadrantIndex)
				{
				case 1:
					q1.Add(item);
					break;

				case 2:
					q2.Add(item);
					break;

				case 3:
					q3.Add(item);
					break;

				case 4:
					q4.Add(item);
					break;

				// Children whose quadrant is not 1–4, including non-tooth regions (-1), belong to
				// neither row.
				default: continue;
				}
			}
			// The longer row sets the item count; with 8+8 on top and 7+8 below it is 16.
			// Returning at zero avoids dividing by it and guarantees Last() below has an element.
			int stackItemCount = Math.Max((q1.Count + q2.Count), (q3.Count + q4.Count));
			if (stackItemCount == 0)
			{
				return new Size(0, 0);
			}
			double itemWidth = availableSize.Width;
			double itemHeight = availableSize.Height;
			if (!double.IsPositiveInfinity(availableSize.Width) && !double.IsNaN(availableSize.Width))
			{
				// Each item gets an equal share of the width, e.g. floor(800 / 16) = 50. Infinite
				// or NaN sizes pass through unchanged.
				itemWidth = Math.Floor(availableSize.Width / stackItemCount);
			}
			if (!double.IsPositiveInfinity(availableSize.Height) && !double.IsNaN(availableSize.Height))
			{
				// Each of the two rows gets half the height.
				itemHeight = Math.Floor(availableSize.Height / 2.0);
			}
			var constraint = new Size(itemWidth, itemHeight);
			foreach (ListBoxItem item in items)
			{
				// Every ListBoxItem child is measured, including those in no quadrant list.
				item.Measure(constraint);
			}
			var desiredSize = new Size(0.0, 0.0);
			double trayItemWidth = 0;
			{
				// Ascending order followed by Last() gives the tallest desired height, which is
				// used as the height of both rows.
				double lastItemHeight = (from x in items orderby x.DesiredSize.Height select x).Last().DesiredSize.Height;
				trayItemWidth = 0;
				foreach (ListBoxItem item in q1)
				{
					trayItemWidth += item.DesiredSize.Width;
				}
				foreach (ListBoxItem item in q2)
				{
					trayItemWidth += item.DesiredSize.Width;
				}
				desiredSize.Width = trayItemWidth;
				trayItemWidth = 0;
				foreach (ListBoxItem item in q4)
				{
					trayItemWidth += item.DesiredSize.Width;
				}
				foreach (ListBoxItem item in q3)
				{
					trayItemWidth += item.DesiredSize.Width;
				}
				// The desired width is the wider of the top row (q1+q2) and the bottom row
				// (q4+q3).
				desiredSize.Width = Math.Max(trayItemWidth, desiredSize.Width);

				desiredSize.Height = lastItemHeight * 2;
			}
			return desiredSize;
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			var q1 = new List<ListBoxItem>();
			var q2 = new List<ListBoxItem>();
			var q3 = new List<ListBoxItem>();
			var q4 = new List<ListBoxItem>();
			IEnumerable<ListBoxItem> items = Children.OfType<ListBoxItem>();
			foreach (ListBoxItem item in items)
			{
				var region = item.Content as IAnatomicRegion;
				if (region == null)
				{
					continue;
				}
				int quadrantIndex = region.LogicalName.GetToothQuadrantNumber();
				switch (quadrantIndex)
				{
				case 1:
					q1.Add(item);
					break;

				case 2:
					q2.Add(item);
					break;

				case 3:
					q3.Add(item);
					break;

				case 4:
					q4.Add(item);
					break;

				default: continue;
				}
			}
			int stackItemCount = Math.Max((q1.Count + q2.Count), (q3.Count + q4.Count));
			if (stackItemCount == 0)
			{
				return new Size(0, 0);
			}
			double y = 0.0;
			{
				// Same tallest height as in measure; the bottom row starts at this y offset.
				double lastItemHeight = (from child in items orderby child.DesiredSize.Height select child).Last().DesiredSize.Height;
				double x = 0.0;

				foreach (ListBoxItem item in q1)
				{
					item.Arrange(new Rect(new Point(x, 0.0), item.DesiredSize));
					x += item.DesiredSize.Width;
				}
				foreach (ListBoxItem item in q2)
				{
					item.Arrange(new Rect(new Point(x, 0.0), item.DesiredSize));
					x += item.DesiredSize.Width;
				}
				// y temporarily holds the top row's width so it can be compared with the bottom
				// row's width.
				y = x;
				x = 0.0;
				foreach (ListBoxItem item in q4)
				{
					item.Arrange(new Rect(new Point(x, lastItemHeight), item.DesiredSize));
					x += item.DesiredSize.Width;
				}
				foreach (ListBoxItem item in q3)
				{
					item.Arrange(new Rect(new Point(x, lastItemHeight), item.DesiredSize));
					x += item.DesiredSize.Width;
				}
				y = Math.Max(x, y);

				lastItemHeight = lastItemHeight * 2;

				// Returns the wider row's width and twice the tallest item height, matching the
				// measure result.
				return new Size(y, lastItemHeight);
			}
		}

		/// <summary>
		/// For an AnatomicRegionPanel, invalidates measure so the next layout pass reruns
		/// MeasureOverride; any other object is ignored.
		/// </summary>
		private static void HandleValueChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
		{
			var panel = dependencyObject as AnatomicRegionPanel;
			if (panel == null)
			{
				return;
			}
			panel.InvalidateMeasure();
		}

		/// <summary>
		/// Same behaviour as HandleValueChanged: a panel's measure is invalidated and other objects
		/// are ignored.
		/// </summary>
		private static void HandleRatioChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			var panel = dependencyObject as AnatomicRegionPanel;
			if (panel == null)
			{
				return;
			}
			panel.InvalidateMeasure();
		}
	}
}
