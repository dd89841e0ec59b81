/*
 * Keeps the Width and Height of a media frame view model in step with the actual size of the
 * element that has the frame as its DataContext. The element's SizeChanged handler is attached
 * only while its DataContext is an IMediaFrameViewModel.
 */
using System.Windows;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using System.Windows.Interactivity;


namespace Evvovik.Sidexis.Presentation.Common.MediaWorkspace
{
    public class ObserveSizeBehavior : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            base.AssociatedObject.DataContextChanged += FrameworkElementOnDataContextChanged;
        }

        protected override void OnDetaching()
        {
            base.AssociatedObject.DataContextChanged -= FrameworkElementOnDataContextChanged;
        }

        private void FrameworkElementOnDataContextChanged(object sender,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var element = (FrameworkElement) sender;

            var oldFrame = dependencyPropertyChangedEventArgs.OldValue as IMediaFrameViewModel;
            if(oldFrame != null)
            {
                // Detached before a possible reattach below, so replacing one frame with another
                // does not leave the handler subscribed twice.
                element.SizeChanged -= ElementOnSizeChanged;
            }

            var newFrame = dependencyPropertyChangedEventArgs.NewValue as IMediaFrameViewModel;
            if(newFrame == null)
            {
                return;
            }
            element.SizeChanged += ElementOnSizeChanged;
            // Pushes the current size at once, since SizeChanged fires only when the size later
            // changes.
            newFrame.Width = element.ActualWidth;
            newFrame.Height = element.ActualHeight;


        }

        private void ElementOnSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            // Reads the DataContext at event time, so whichever frame is bound now receives the
            // size; a DataContext that is not a frame is ignored.
            AssociatedObject.GetValueOrDefault(i => i.DataContext).InvokeIfTypeIs<IMediaFrameViewModel>(i =>
            {
                i.Width = AssociatedObject.ActualWidth;
                i.Height = AssociatedObject.ActualHeight;
            });
        }
    }
}
