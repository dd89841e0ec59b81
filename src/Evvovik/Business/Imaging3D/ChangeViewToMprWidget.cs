/*
 * Binds the shared view-mode switch to the MPR layout mode, so callers supply only the category.
 */
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Business.Imaging3D.Contracts;

namespace Evvovik.Business.Imaging3D
{
	public class ChangeViewToMprWidget : ChangeViewModeWidget
	{
		public ChangeViewToMprWidget(WidgetCategoryModel category)
			: base(category, Imaging3DLayoutModus.Mpr)
		{
		}
	}
}
