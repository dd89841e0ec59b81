/*
 * Scrolls a TimelineScene by mouse wheel, or by dragging vertically on the associated element. A
 * press on that element, or on the scene's MainScene, starts a drag: it records the pointer
 * position and captures the mouse. Each vertical move of more than 60 units then scrolls by that
 * delta. A release frees the capture, and the resulting LostMouseCapture ends the drag. Wheel
 * input is ignored while a drag is active, so the two inputs never scroll at the same time.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using VelnoLin.Tools;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    public class TimelineMouseScrollBehavior : Behavior<FrameworkElement>
    {
        private bool _actionStarted;
        private Point _lastMousePos;

        public TimelineScene RelativeElement
        {
            get { return (TimelineScene)GetValue(RelativeElementProperty); }
            set { SetValue(RelativeElementProperty, value); }
        }

        /// <summary>
        /// The change callback keeps the MainScene press and release handlers attached to whichever
        /// scene is currently set.
        /// </summary>
        public static readonly DependencyProperty RelativeElementProperty =
            DependencyPropertyUtil.Register<TimelineScene, TimelineMouseScrollBehavior>(e => e.RelativeElement, RelativeElementChanged);

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseWheel += MouseWheel;
            AssociatedObject.MouseDown += MouseDown;
            AssociatedObject.MouseMove += OnMouseMove;
            AssociatedObject.MouseUp += AssociatedObjectOnMouseUp;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewMouseWheel -= MouseWheel;
            AssociatedObject.MouseDown -= MouseDown;
            AssociatedObject.MouseMove -= OnMouseMove;
            AssociatedObject.MouseUp -= AssociatedObjectOnMouseUp;
        }

        /// <summary>
        /// Moves the handlers from the old scene to the new one, so presses there start and end
        /// drags too; moves are still read on the associated element, which holds the capture.
        /// </summary>
        private static void RelativeElementChanged(TimelineMouseScrollBehavior timelineMouseScrollBehavior, TimelineScene oldValue, TimelineScene newValue)
        {
            if (oldValue != null)
            {
                oldValue.MainScene.MouseDown -= timelineMouseScrollBehavior.MouseDown;
                oldValue.MainScene.MouseUp -= timelineMouseScrollBehavior.AssociatedObjectOnMouseUp;
            }
            if (newValue != null)
            {
                newValue.MainScene.MouseDown += timelineMouseScrollBehavior.MouseDown;
                newValue.MainScene.MouseUp += timelineMouseScrollBehavior.AssociatedObjectOnMouseUp;
            }
        }

        private void MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The wheel delta is negated, e.g. a Delta of 120 calls ScrollTo(-120).
            if (RelativeElement != null && !_actionStarted)
                RelativeElement.ScrollTo(-e.Delta);
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            var currentPos = Mouse.GetPosition(AssociatedObject);

            var deltaVec = currentPos - _lastMousePos;

            // Example: press at Y 100, move to 170 gives delta 70 > 60, so ScrollTo(70) runs and
            // the reference becomes 170; a further move to 200 gives 30 and does nothing.
            if ( RelativeElement != null && _actionStarted && Math.Abs(deltaVec.Y) > 60)
            {
                // The reference point moves only when a scroll happens, so small moves add up
                // until they cross the threshold.
                _lastMousePos = currentPos;
                RelativeElement.ScrollTo((int)deltaVec.Y);
            }
        }

        private void AssociatedObjectOnMouseUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            // Releasing capture raises LostMouseCapture, which ends the drag.
            Mouse.Capture(null);
        }

        private void MouseDown(object sender, MouseButtonEventArgs e)
        {
            _actionStarted = true;
            _lastMousePos = Mouse.GetPosition(AssociatedObject);
            Mouse.Capture(AssociatedObject);

            // The drag ends whenever capture is lost, whether by the release above or by the
            // system.
            AssociatedObject.LostMouseCapture += AssociatedObjectOnLostMouseCapture;
        }

        private void AssociatedObjectOnLostMouseCapture(object sender, MouseEventArgs mouseEventArgs)
        {
            // Clearing the flag stops move scrolling and re-enables wheel scrolling.
            _actionStarted = false;
        }
    }
}
