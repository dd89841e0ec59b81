/*
 * Makes whichever media frame the user clicks or scrolls in the current frame of the bound 3D
 * layout. On attach the behavior subscribes to the associated element's tunneling preview
 * mouse-down and mouse-wheel events, and on detach it removes the same handlers. On either event
 * it writes the element's DataContext to Layout.CurrentMediaFrame.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Tools;
using Evvovik.Presentation.Imaging3D.Contracts;

namespace Evvovik.Presentation.Imaging3D
{
    public class SelectCurrentImagingMediaFrameBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty LayoutProperty = DependencyPropertyUtil.Register((SelectCurrentImagingMediaFrameBehavior i) => i.Layout);

        public IImaging3DLayoutViewModel Layout
        {
            get { return (IImaging3DLayoutViewModel) GetValue(LayoutProperty); }
            set { SetValue(LayoutProperty, value); }
        }

        protected override void OnAttached()
        {
            // Preview events tunnel down from the root, so the frame becomes current before child
            // controls handle the click or the wheel.
            base.AssociatedObject.PreviewMouseDown += AssociatedObjectPreviewMouseDown;
            base.AssociatedObject.PreviewMouseWheel += AssociatedObjectPreviewMouseWheel;
        }

        protected override void OnDetaching()
        {
            base.AssociatedObject.PreviewMouseDown -= AssociatedObjectPreviewMouseDown;
            base.AssociatedObject.PreviewMouseWheel -= AssociatedObjectPreviewMouseWheel;
        }

        private void AssociatedObjectPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            SetCurrentMediaFrame();
        }

        private void AssociatedObjectPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            SetCurrentMediaFrame();
        }

        private void SetCurrentMediaFrame()
        {
            // The as-cast stores null when the DataContext is not an IMediaFrameViewModel; Layout
            // must be bound, or this line throws NullReferenceException.
            Layout.CurrentMediaFrame = AssociatedObject.GetValueOrDefault(i => i.DataContext) as IMediaFrameViewModel;
        }
    }
}
