/*
 * Chooses the item template for an anatomic region from its tooth quadrant, using one of four
 * shared resource keys looked up from the container. When the item is not a region, the container
 * is not a FrameworkElement, or the name is not a tooth, the base selector decides.
 */
using System.Windows;
using System.Windows.Controls;

using VelnoLin.Business.Model.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Presentation.Controls.Odontogram
{
	public class AnatomicRegionTemplateSelector : DataTemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			var region = item as IAnatomicRegion;
			var element = container as FrameworkElement;
			if (region == null || element == null)
			{
				return base.SelectTemplate(item, container);
			}
			int quadrant = region.LogicalName.GetToothQuadrantNumber();
			if (quadrant<0)
            {
				return base.SelectTemplate(item, container);
			}

			// Quadrant 1 keeps this key, as does any other non-negative value outside 2–4.
			var key = SharedResources.OdontogramLeftTopItemTemplateKey;
			if (quadrant == 2)
            {
				key = SharedResources.OdontogramRightTopItemTemplateKey;
			}
			else if (quadrant == 3)
			{
				key = SharedResources.OdontogramRightBottomItemTemplateKey;
			}
			else if (quadrant == 4)
			{
				key = SharedResources.OdontogramLeftBottomItemTemplateKey;
			}
			// Yields null when the key is not found or the resource is not a DataTemplate.
			return element.TryFindResource(key) as DataTemplate;
		}
	}
}
