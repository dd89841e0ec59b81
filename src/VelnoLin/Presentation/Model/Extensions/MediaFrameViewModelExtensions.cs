/*
 * Adds a helper that looks up, under a given element, a view of type T tied to this media frame
 * view model.
 */
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using System.Windows;
using System.Windows.Controls;

namespace VelnoLin.Presentation.Model.Extensions
{
    public static class MediaFrameViewModelExtensions
    {
        public static T GetMediaFrameView<T>(this IMediaFrameViewModel mediaFrameViewModel, DependencyObject obj)
          where T : FrameworkElement
        {
            // The view model is passed to FindChildByDataContext as the data context to match.
            return obj.FindChildByDataContext<T>(mediaFrameViewModel);
        }
    }
}
