/*
 * A WPF Grid whose measure and arrange overrides only forward to the base Grid, so its layout is
 * the same as a plain Grid.
 */
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.Presentation.MediaDisplay
{
    public class DebuggingGrid : Grid
    {
        protected override Size MeasureOverride(Size constraint)
        {
            return base.MeasureOverride(constraint);
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            return base.ArrangeOverride(arrangeSize);
        }
    }
}
