/*
 * Widget that rotates the media frame a quarter turn by passing 90 to RotateCommandWidgetBase.
 */
using VelnoLin.Shell.Contracts.Widgets;
using VelnoLin.Shell.Widgets.Contracts;

namespace VelnoLin.Shell.Widgets.Widget
{
    public class RotateQuarterClockwiseCommandWidget
        : RotateCommandWidgetBase
    {
        /// <summary>
        /// The short value is widened to double when it is handed to the base constructor.
        /// </summary>
        private const short ANGLE = 90;

        public RotateQuarterClockwiseCommandWidget(WidgetCategoryModel category)
            : base(FenterixWidgetIds.RotateQuarterClockwise, category, ANGLE)
        {
        }
    }
}
