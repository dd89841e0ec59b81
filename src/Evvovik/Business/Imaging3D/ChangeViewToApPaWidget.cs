/*
 * Widget that switches the 3D imaging view to the CephApPa layout mode through the shared
 * change-view base widget.
 */
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Business.Imaging3D.Contracts;

namespace Evvovik.Business.Imaging3D
{
    public class ChangeViewToApPaWidget : ChangeViewModeWidget
    {
        public ChangeViewToApPaWidget(WidgetCategoryModel category) : base(
            category, Imaging3DLayoutModus.CephApPa)
        {
        }
    }
}
