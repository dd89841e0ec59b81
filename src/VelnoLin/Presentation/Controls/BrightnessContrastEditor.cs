/*
 * Turns left-button drags on a media frame view into brightness and contrast changes on that
 * view's model. The constructor listens for preview mouse-down on the view. A single click
 * captures the mouse and attaches move and button-up handlers, and button-up detaches them again.
 * A stopwatch started with the drag throttles updates, so a move under 40 ms after the last
 * applied one is swallowed.
 */
using IViewportScenes = VelnoLin.Presentation.Scenes3D.Contracts.IViewportScenes;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Mouse = System.Windows.Input.Mouse;

namespace VelnoLin.Presentation.Controls
{
    [ContentProperty("Content")]
    public class BrightnessContrastEditor : ContentControl, IDisposable
    {
        #region Private Members
        private readonly IViewportScenes.IMediaFrameViewBase _mediaFrameViewBase;
        private readonly IInputElement _inputReference;
        #endregion

        /// <summary>
        /// The editor of the frame view: dragging on the view with the left button changes its frame's
        /// brightness (up and down) and contrast (left and right).
        /// </summary>
        public BrightnessContrastEditor(IViewportScenes.IMediaFrameViewBase mediaFrameViewBase)
        {
            _mediaFrameViewBase = mediaFrameViewBase;
            // The view must also be an IInputElement, or this cast throws InvalidCastException.
            _inputReference = (IInputElement)mediaFrameViewBase;
            _stopWatch = new Stopwatch();
            _inputReference.PreviewMouseLeftButtonDown += InputReference_PreviewMouseLeftButtonDown;
        }

        public void Dispose()
        {
            _inputReference.PreviewMouseLeftButtonDown -= InputReference_PreviewMouseLeftButtonDown;
            _stopWatch.Stop();
        }

        private Point _lastMousePos;
        private Stopwatch _stopWatch;
        private void InputReference_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs eventArgs)
        {
            // For a double click or more, this releases capture on the editor control itself, not
            // on the view, and leaves the event unhandled.
            if (eventArgs.ClickCount != 1)
            {
                ReleaseMouseCapture();
                return;
            }

            eventArgs.Handled = true;

            DragStarted();
        }

        private void DragStarted()
        {
            _lastMousePos = Mouse.GetPosition(_inputReference);
            
            // This guard keeps a press during a capture that is already held from attaching the
            // move and button-up handlers a second time.
            if (!_inputReference.IsMouseCaptured)
            {
                _inputReference.CaptureMouse();
                _inputReference.MouseMove += DragDelta;
                _inputReference.MouseLeftButtonUp += DragCompleted;
                _stopWatch.Start();
            }
        }

        private void DragDelta(object sender, MouseEventArgs eventArgs)
        {
            if (!_inputReference.IsMouseCaptured)
                return;

            // Moves are marked handled even when throttled, so they don't reach other handlers
            // during the drag.
            if(_stopWatch.ElapsedMilliseconds < 40)
            {
                eventArgs.Handled = true;
                return;
            }

            Point mousePos = Mouse.GetPosition(_inputReference);
            
            Vector delta = mousePos - _lastMousePos;

            if (Math.Abs(delta.Y) >= 0)
            {
                // Screen Y grows downward, so the sign is flipped: dragging up 60 pixels gives
                // delta.Y = -60 and raises brightness by 0.1.
                var brightness = _mediaFrameViewBase.ViewModel.Model.Brightness + -delta.Y * 1.0 / 600;
                _mediaFrameViewBase.ViewModel.Model.Brightness = brightness;
            }

            if(Math.Abs(delta.X) >= 0)
            {
                // Dragging right 30 pixels adds 30 / 600 = 0.05 to contrast.
                var contrast = _mediaFrameViewBase.ViewModel.Model.Contrast + delta.X * 1.0 / 600;
                _mediaFrameViewBase.ViewModel.Model.Contrast = contrast;
            }

            // The last position advances only after an applied update, so throttled moves add up
            // into the next delta.
            _lastMousePos = mousePos;

            _stopWatch.Restart();

            eventArgs.Handled = true;
        }

        private void DragCompleted(object sender, MouseButtonEventArgs eventArgs)
        {
            if (_inputReference.IsMouseCaptured)
            {
                _inputReference.ReleaseMouseCapture();

                _inputReference.MouseMove -= DragDelta;
                _inputReference.MouseLeftButtonUp -= DragCompleted;
            }
            
            // Reset zeroes the elapsed time, so the next drag's first move also waits 40 ms.
            _stopWatch.Stop();
            _stopWatch.Reset();
            
            eventArgs.Handled = true;
        }
    }
}
