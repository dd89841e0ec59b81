/*
 * Turns WPF keyboard, mouse and touch input on this control into the program's own input events,
 * raised through the single InputEvent. Mouse and key overrides hand the WPF arguments to an
 * EventTranslatorWpf created for this control. Touch input is built locally and limited to a small
 * set of tracked touch device ids. Each override reads InputEvent into a local and does nothing
 * when it has no subscribers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Presentation.Model.Contracts.Input;
using VelnoLin.Presentation.Common.InputEvents;
using InputEventHandler = VelnoLin.Presentation.Model.Contracts.Input.InputEventHandler;

namespace VelnoLin.Presentation.Controls.Interaction
{
   public class InteractionControlWpf : UserControl, IInteractionDevice
   {
      public InteractionControlWpf()
      {
         // The translator gets this control so that it can work out positions relative to it.
         _eventTranslator = new EventTranslatorWpf(this);

         Focusable = false;
         // The property is static, so every new instance sets the limit for all instances.
         MaxNumberTouchDevices = 2;
         IsManipulationEnabled = true;
      }

      public event InputEventHandler InputEvent;
      protected static ILogger Log
      {
         get { return _log; }
      }

      /// <summary>
      /// Queues the delegate on this control's dispatcher with no arguments and returns without
      /// waiting for it to run.
      /// </summary>
      public void AsyncInvoke(System.Delegate d)
      {
         Dispatcher.BeginInvoke(d, new object[0]);
      }

      public void CaptureMouse()
      {
         Mouse.Capture(this);
      }

      public void ReleaseMouseCapture()
      {
         // Capture(null) releases capture from whichever element holds it, not only from this
         // control.
         Mouse.Capture(null);
      }

      public bool HasMouseCapture()
      {
         return (Mouse.Captured == this);
      }

      protected override void OnKeyDown(KeyEventArgs e)
      {
         // Copying the event into a local first means that a subscriber removed between the null
         // check and the call cannot cause a null invocation.
         var inputEventHandler = InputEvent;
         if (inputEventHandler == null) return;

         inputEventHandler(_eventTranslator.CreateKeyEvent(e, KeyEventType.KeyDown));
      }

      protected override void OnKeyUp(KeyEventArgs e)
      {
         var inputEventHandler = InputEvent;
         if (inputEventHandler == null) return;

         inputEventHandler(_eventTranslator.CreateKeyEvent(e, KeyEventType.KeyUp));
      }

      protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
      {
         var inputEventHandler = InputEvent;
         if (inputEventHandler == null) return;

         inputEventHandler(_eventTranslator.CreateMouseButtonEvent(e, MouseEventType.DoubleClick));
      }

      protected override void OnMouseDown(MouseButtonEventArgs e)
      {
         var inputEventHandler = InputEvent;
         if (inputEventHandler == null) return;

         inputEventHandler(_eventTranslator.CreateMouseButtonEvent(e, MouseEventType.Down));
      }

      protected override void OnMouseMove(MouseEventArgs e)
      {
         var inputEventHandler = InputEvent;
         if (inputEventHandler == null) return;

         inputEventHandler(_eventTranslator.CreateMouseMoveEvent(e));
      }

      protected override void OnMouseUp(MouseButtonEventArgs e)
      {
         var inputEventHandler = InputEvent;
         if (inputEventHandler == null) return;

         inputEventHandler(_eventTranslator.CreateMouseButtonEvent(e, MouseEventType.Up));
      }

      protected override void OnMouseWheel(MouseWheelEventArgs e)
      {
         var inputEventHandler = InputEvent;
         if (inputEventHandler == null) return;

         inputEventHandler(_eventTranslator.CreateMouseWheelEvent(e));
      }

      protected override void OnMouseEnter(MouseEventArgs e)
      {
         var inputEventHandler = InputEvent;
         if (inputEventHandler == null) return;

         inputEventHandler(_eventTranslator.CreateMouseEnterEvent(e));
      }

      protected override void OnMouseLeave(MouseEventArgs e)
      {
         var inputEventHandler = InputEvent;
         if (inputEventHandler == null) return;

         inputEventHandler(_eventTranslator.CreateMouseLeaveEvent(e));
      }

      /// <summary>
      /// Only the first MaxNumberTouchDevices ids are tracked. With fingers 5 and 7 down, finger 9
      /// is not added, fails the Contains check and is ignored until a tracked finger lifts. Adding
      /// an id already in the set has no effect.
      /// </summary>
      protected override void OnTouchDown(TouchEventArgs e)
      {
         if (_touchDevices.Count < MaxNumberTouchDevices)
         {
            _touchDevices.Add(e.TouchDevice.Id);
         }

         if (!_touchDevices.Contains(e.TouchDevice.Id)) return;

         var inputEventHandler = InputEvent;

         if (inputEventHandler == null) return;

         inputEventHandler(CreateTouchEvent(TouchEvent.TouchAction.Down, e));
      }

      protected override void OnTouchMove(TouchEventArgs e)
      {
         // Moves from untracked touches are dropped, so subscribers never see a touch without a
         // matching down.
         if (!_touchDevices.Contains(e.TouchDevice.Id)) return;

         var inputEventHandler = InputEvent;

         if (inputEventHandler == null) return;

         inputEventHandler(CreateTouchEvent(TouchEvent.TouchAction.Move, e));
      }

      protected override void OnTouchUp(TouchEventArgs e)
      {
         if (!_touchDevices.Contains(e.TouchDevice.Id)) return;
         // Removing the id frees a slot for the next touch down.
         _touchDevices.Remove(e.TouchDevice.Id);

         var inputEventHandler = InputEvent;

         if (inputEventHandler == null) return;

         inputEventHandler(CreateTouchEvent(TouchEvent.TouchAction.Up, e));
      }

      /// <summary>
      /// Uses the touch point relative to this control, rounded to whole pixels with Math.Round's
      /// default to-even rule, so 10.5 becomes 10 and 11.5 becomes 12. The original args are also
      /// passed along.
      /// </summary>
      private TouchEvent CreateTouchEvent(TouchEvent.TouchAction action, TouchEventArgs args)
      {
         var tp = args.GetTouchPoint(this);
         return new TouchEvent(action, args.TouchDevice.Id, (int)Math.Round(tp.Position.X), (int)Math.Round(tp.Position.Y), args);
      }

      private static readonly ILogger _log = LoggerService.GetInstance().GetLogger(typeof(InteractionControlWpf));
      private static int MaxNumberTouchDevices { get; set; }
      /// <summary>
      /// Holds the ids of the touches currently accepted. An id is added on touch down while there
      /// is room and removed on touch up.
      /// </summary>
      private readonly HashSet<int> _touchDevices = new HashSet<int>();
      private readonly EventTranslatorWpf _eventTranslator;
   }
}
