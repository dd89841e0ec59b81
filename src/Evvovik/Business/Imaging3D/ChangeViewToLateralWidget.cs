/*
 * Widget that switches the 3D imaging view to the CephLateral layout mode through the shared
 * change-view base widget.
 */
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Business.Imaging3D.Contracts;

namespace Evvovik.Business.Imaging3D
{
    public class ChangeViewToLateralWidget : ChangeViewModeWidget
    {
        public ChangeViewToLateralWidget(WidgetCategoryModel category) : base(
            category, Imaging3DLayoutModus.CephLateral)
        {
        }
    }
}
