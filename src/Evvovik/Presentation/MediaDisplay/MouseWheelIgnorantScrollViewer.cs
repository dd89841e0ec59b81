using System.Windows.Controls;
using System.Windows.Input;

namespace Evvovik.Presentation.MediaDisplay
{
    /// <summary>
    /// This special <see cref="ScrollViewer"/> ignores <see cref="MouseWheelEvent"/>s
    /// </summary>
    public class MouseWheelIgnorantScrollViewer : ScrollViewer
    {
        /// <summary>
        /// Not calling base stops wheel scrolling. e.Handled stays untouched, so the event still
        /// routes to other elements.
        /// </summary>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
        }
    }
}
