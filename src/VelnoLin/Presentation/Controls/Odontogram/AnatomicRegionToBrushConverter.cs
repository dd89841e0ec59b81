/*
 * Turns a bound pair, an anatomic region and a framework element, into a brush for one tooth. The
 * quadrant and tooth digits come from the region's logical name. Quadrants 2 and 3 are folded onto
 * 1 and 4, and the digits form a key string. That string selects a shared component resource key,
 * which is then looked up from the element. Input that does not reach a known key yields null or
 * UnsetValue instead of a brush, and converting back is not supported.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Presentation.Controls.Odontogram
{
	public class AnatomicRegionToBrushConverter : IMultiValueConverter
	{
		/// <summary>
		/// Expects values[0] to be the region and values[1] to be the element whose resources are
		/// searched. The index checks below fix this order.
		/// </summary>
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			// A null array or a null or unset element gives UnsetValue. A count other than two, or
			// the wrong element types, gives null.
			if (values == null)
			{
				return DependencyProperty.UnsetValue;
			}
			if (values.Count() != 2)
			{
				return null;
			}
			if (values.Any(value => value == null || value == DependencyProperty.UnsetValue))
			{
				return DependencyProperty.UnsetValue;
			}
			var region = values[0] as IAnatomicRegion;
			if (region == null)
			{
				return null;
			}
			var item = values[1] as FrameworkElement;
			if (item == null)
			{
				return null;
			}
			int quadrantIndex = region.LogicalName.GetToothQuadrantNumber();
			int toothIndex = region.LogicalName.GetToothNumber();
			// Quadrants are folded so only 1x and 4x brush keys exist. For example, quadrant 2
			// tooth 5 uses "Tooth15BrushKey".
			if (quadrantIndex == 2)
			{
				quadrantIndex = 1;
			}
			if (quadrantIndex == 3)
			{
				// Quadrant 3 maps onto the lower 4x keys, so quadrant 3 tooth 2 builds
				// "Tooth42BrushKey".
				quadrantIndex = 4;
			}
			// Only quadrant 1 or 4 with a tooth digit from 1 to 8 matches a case. Any other
			// combination leaves componentResourceKey null.
			string key = string.Format("Tooth{0}{1}BrushKey", quadrantIndex, toothIndex);
			ComponentResourceKey componentResourceKey = null;
			switch (key)
			{
			case "Tooth11BrushKey":
				componentResourceKey = SharedResources.Tooth11BrushKey;
				break;

			case "Tooth12BrushKey":
				componentResourceKey = SharedResources.Tooth12BrushKey;
				break;

			case "Tooth13BrushKey":
				componentResourceKey = SharedResources.Tooth13BrushKey;
				break;

			case "Tooth14BrushKey":
				componentResourceKey = SharedResources.Tooth14BrushKey;
				break;

			case "Tooth15BrushKey":
				componentResourceKey = SharedResources.Tooth15BrushKey;
				break;

			case "Tooth16BrushKey":
				componentResourceKey = SharedResources.Tooth16BrushKey;
				break;

			case "Tooth17BrushKey":
				componentResourceKey = SharedResources.Tooth17BrushKey;
				break;

			case "Tooth18BrushKey":
				componentResourceKey = SharedResources.Tooth18BrushKey;
				break;

			case "Tooth41BrushKey":
				componentResourceKey = SharedResources.Tooth41BrushKey;
				break;

			case "Tooth42BrushKey":
				componentResourceKey = SharedResources.Tooth42BrushKey;
				break;

			case "Tooth43BrushKey":
				componentResourceKey = SharedResources.Tooth43BrushKey;
				break;

			case "Tooth44BrushKey":
				componentResourceKey = SharedResources.Tooth44BrushKey;
				break;

			case "Tooth45BrushKey":
				componentResourceKey = SharedResources.Tooth45BrushKey;
				break;

			case "Tooth46BrushKey":
				componentResourceKey = SharedResources.Tooth46BrushKey;
				break;

			case "Tooth47BrushKey":
				componentResourceKey = SharedResources.Tooth47BrushKey;
				break;

			case "Tooth48BrushKey":
				componentResourceKey = SharedResources.Tooth48BrushKey;
				break;
			}
			// An unmatched key gives null rather than UnsetValue, unlike the unresolved-input
			// cases above, so the binding receives null instead of falling back.
			if (componentResourceKey == null)
			{
				return null;
			}
			// TryFindResource searches the element, then its ancestors, then application
			// resources. A missing resource and a resource that is not a Brush both give null.
			return item.TryFindResource(componentResourceKey) as Brush;
		}

		public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
		{
			// One-way only.
			throw new FenterixNotSupportedException();
		}
	}
}
