using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Evvovik.Quatato.Visualization;
using InputEventHandler = Evvovik.Quatato.Visualization.InputEventHandler;

namespace Evvovik.Quatato.UI
{
    /// <summary>
    /// This is the base class of all UserControls that react on input data
    /// and will propagate changes to one ore more SceneViewpoints.
    /// </summary>
    public class InteractionControlWpf : UserControl, IInteractionDevice
    {
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(InteractionControlWpf));

        /// <summary>
        /// This member converts the Wpf input events to unified Quatato ones.
        /// </summary>
        protected EventTranslatorWpf _eventTranslator;

        /// <summary>
        /// Holds all touch devices that are currently active (on the display).
        /// </summary>
        private readonly HashSet<int> _touchDevices = new HashSet<int>();

        /// <summary>
        /// Static, so at most one view across the whole application carries the focus border at a
        /// time.
        /// </summary>
        private static InteractionControlWpf _focusedView;

        /// <summary>
        /// This is the default constructor, currently only the EventTranslator is setup.
        /// </summary>
        public InteractionControlWpf()
        {
            _eventTranslator = new EventTranslatorWpf(this);

            // The control itself does not take focus by default; keyboard focus reaches it through
            // focusable content or an explicit change.
            Focusable = false;
            BorderBrush = Brushes.Transparent;
            BorderThickness = new Thickness(0);
            // The limit is a static property, so every construction resets it to 2 for all
            // instances.
            MaxNumberTouchDevices = 2;
            // Required for WPF to deliver touch and manipulation input to this control.
            IsManipulationEnabled = true;
        }

        /// <summary>
        /// The border brush applied to the view that has the keyboard focus.
        /// </summary>
        public static Brush FocusedBorderBrush { get; set; }

        /// <summary>
        /// This event is triggered when this InputDevice produces InputEvents.
        /// </summary>
        public event InputEventHandler InputEvent;

        protected static log4net.ILog Log
        {
            get { return _log; }
        }

        /// <summary>
        /// This is the upper limit of touch devices, some touch devices may trigger the same
        /// action (mouse press) and will thus lead to unsupported scene changes.
        /// </summary>
        private static int MaxNumberTouchDevices { get; set; }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            if (_focusedView != this)
            {
                // The previous view loses its border before this one gains it, keeping the
                // single-highlight rule.
                if (_focusedView != null)
                    _focusedView.BorderBrush = null;

                _focusedView = this;
                // When FocusedBorderBrush is null the new view simply ends up with no border.
                if (FocusedBorderBrush != _focusedView.BorderBrush)
                    _focusedView.BorderBrush = FocusedBorderBrush;
            }
            base.OnGotKeyboardFocus(e);
        }

        /// <summary>
        ///     Generates the KeyEvent object for an instance.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // With no subscriber the key event is dropped and not marked handled, so it keeps
            // routing normally.
            if (InputEvent != null)
                InputEvent(_eventTranslator.CreateKeyEvent(e, KeyEventType.KeyDown));
        }

        /// <summary>
        ///     Generates the KeyEvent object for an instance.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (InputEvent != null)
                InputEvent(_eventTranslator.CreateKeyEvent(e, KeyEventType.KeyUp));
        }

        /// <summary>
        /// Provides class handling of the MouseDoubleClick routed event that occurs when 
        /// two mouse button 1 clicks occur in succession on the one element.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            if (InputEvent != null)
                InputEvent(_eventTranslator.CreateMouseButtonEvent(e, MouseEventType.MouseDoubleClick));
        }

        /// <summary>
        ///     Generates the MouseDown event object for an instance.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            if (InputEvent != null)
                InputEvent(_eventTranslator.CreateMouseButtonEvent(e, MouseEventType.MouseDown));
        }

        /// <summary>
        ///     Generates the MouseMove event object for an instance.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (InputEvent != null)
                InputEvent(_eventTranslator.CreateMouseMoveEvent(e));
        }

        /// <summary>
        ///     Generates the MouseUp event object for an instance.
        /// </summary>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            if (InputEvent != null)
                InputEvent(_eventTranslator.CreateMouseButtonEvent(e, MouseEventType.MouseUp));
        }

        /// <summary>
        ///     Generates the MouseWheel event object for an instance.
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            if (InputEvent != null)
                InputEvent(_eventTranslator.CreateMouseWheelEvent(e));
        }

        /// <summary>
        /// Generates touch (down) events for touch devices within the allowed number of active devices.
        /// </summary>
        protected override void OnTouchDown(TouchEventArgs e)
        {
            if (InputEvent != null)
            {
                // A new finger is registered only while fewer than the maximum are active; with
                // the default of 2, a third finger is ignored for all of its down, move and up
                // events.
                if (_touchDevices.Count < MaxNumberTouchDevices)
                    _touchDevices.Add(e.TouchDevice.Id);

                // Checked after the add so both newly registered and already tracked ids produce a
                // Down, while ids over the limit produce nothing.
                if (_touchDevices.Contains(e.TouchDevice.Id))
                    InputEvent(CreateTouchEvent(TouchEvent.TouchAction.Down, e));
            }
        }

        /// <summary>
        /// Generates move events if the touch device is active. See OnTouchDown.
        /// </summary>
        protected override void OnTouchMove(TouchEventArgs e)
        {
            // Moves from untracked fingers are dropped so the scene only sees the fingers that
            // caused a Down.
            if (InputEvent != null && _touchDevices.Contains(e.TouchDevice.Id))
                InputEvent(CreateTouchEvent(TouchEvent.TouchAction.Move, e));
        }

        /// <summary>
        /// Generates up events if the touch device is active.
        /// </summary>
        protected override void OnTouchUp(TouchEventArgs e)
        {
            if (InputEvent != null && _touchDevices.Contains(e.TouchDevice.Id))
            {
                // The id is freed before the Up is raised, so a handler reacting to this Up
                // already sees a slot open for another finger.
                _touchDevices.Remove(e.TouchDevice.Id);
                InputEvent(CreateTouchEvent(TouchEvent.TouchAction.Up, e));
            }
        }

        /// <summary>
        /// Converts the input arguments to TouchEvents, uses the standard Wpf methods to access the touch point on the display.
        /// </summary>
        private TouchEvent CreateTouchEvent(TouchEvent.TouchAction action, TouchEventArgs args)
        {
            var position = args.GetTouchPoint(this);
            // Touch coordinates are rounded to the nearest pixel and are relative to this control,
            // unlike mouse coordinates, which use the translator's parent.
            return new TouchEvent(action, args.TouchDevice.Id, (int)Math.Round(position.Position.X), (int)Math.Round(position.Position.Y), args);
        }

        /// <summary>
        /// A convenience method for invoking actions on the WPF main thread.
        /// </summary>
        /// <param name="d">The action to perform on the main thread. You will need to
        ///     access the proper parameters via delegates.</param>
        public void AsyncInvoke(Delegate d)
        {
            // Queued asynchronously, so the delegate runs later on the dispatcher thread and this
            // call returns at once.
            Dispatcher.BeginInvoke(d);
        }

        public void CaptureMouse()
        {
            // Capture goes through the static Mouse API rather than the inherited method, so mouse
            // events keep coming to this control even when the pointer leaves it.
            Mouse.Capture(this);
        }

        public void ReleaseMouseCapture()
        {
            // Releases any capture held in the application, not only one held by this control.
            Mouse.Capture(null);
        }

        public bool HasMouseCapture()
        {
            return Mouse.Captured == this;
        }

        public void ChangeCursor(System.Windows.Input.Cursor c)
        {
            Cursor = c;
        }
    }
}
