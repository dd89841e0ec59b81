/*
 * Widget that rotates the media frame a quarter turn by passing -90 as the angle to
 * RotateCommandWidgetBase.
 */
using VelnoLin.Shell.Contracts.Widgets;
using VelnoLin.Shell.Widgets.Contracts;

namespace VelnoLin.Shell.Widgets.Widget
{
    public class RotateQuarterAntiClockwiseCommandWidget
        : RotateCommandWidgetBase
    {
        /// <summary>
        /// The negative sign is the only difference from the clockwise widget's 90.
        /// </summary>
        private const short ANGLE = -90;

        public RotateQuarterAntiClockwiseCommandWidget(WidgetCategoryModel categoryModel)
            : base(FenterixWidgetIds.RotateQuarterAntiClockwise, categoryModel, ANGLE)
        {
        }
    }
}
