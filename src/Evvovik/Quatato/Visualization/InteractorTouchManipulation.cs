/*
 * Bridges raw touch events to a WPF ManipulationProcessor2D. Each touch down captures the device
 * to its source element, and each touch up releases it. After every event the positions of all
 * still-captured touches are fed to the processor, or the manipulation is completed once none
 * remain. The processor's Started, Delta and Completed events call the virtual handlers. These
 * lower the render size limit while a manipulation runs and restore the maximum when it ends, and
 * subclasses override ProcessorDelta to apply the deltas to their scene.
 */
namespace Evvovik.Quatato.Visualization
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using log4net;
    using System.Windows.Input.Manipulations;

    public abstract class InteractorTouchManipulation<TScene> : Interactor<TScene>
        where TScene : Scene
    {
        #region Private Fields

        /// <summary>
        /// This field is static in a generic class, so each closed TScene type gets its own copy,
        /// filled lazily by Log.
        /// </summary>
        private static ILog _log;

        private readonly ManipulationProcessor2D _processor;

        #endregion Private Fields

        #region Protected Constructors

        protected InteractorTouchManipulation(Manipulations2D supportedManipulations, PriorityInfo prio, TScene scene)
            : base(prio, scene)
        {
            // The flags passed in by the subclass limit which deltas the processor reports.
            _processor = new ManipulationProcessor2D(supportedManipulations);
            _processor.Started += ProcessorStarted;
            _processor.Delta += ProcessorDelta;
            _processor.Completed += ProcessorCompleted;
        }

        #endregion Protected Constructors

        #region Protected Properties

        protected int NumCapturedTouchPoints
        {
            get
            {
                // Counts captures on the element of the latest touch down. It is 0 until a touch
                // has gone down.
                return SourceElement != null ? SourceElement.TouchesCaptured.Count() : 0;
            }
        }

        #endregion Protected Properties

        #region Private Properties

        private static ILog Log
        {
            get
            {
                return _log ?? (_log = LogManager.GetLogger(typeof(InteractorTouchManipulation<TScene>)));
            }
        }

        private UIElement SourceElement { get; set; }

        #endregion Private Properties

        #region Public Methods

        public override void ProcessEvent(InputEvent e)
        {
            // Events other than TouchEvent are ignored.
            if (e is TouchEvent)
            {
                var touchEvent = e as TouchEvent;
                ProcessTouchEvent(touchEvent, touchEvent.Args as TouchEventArgs);
            }
        }

        #endregion Public Methods

        #region Protected Methods

        protected virtual void ProcessorCompleted(object sender, Manipulation2DCompletedEventArgs e)
        {
            Log.Debug("Manipulation Completed");

            // Puts the limit back to SceneExtensions.MaximumRenderSize once the gesture ends.
            MyScene.RenderDevice.CurrentRenderSizeLimit = SceneExtensions.MaximumRenderSize;
        }

        protected virtual void ProcessorDelta(object sender, Manipulation2DDeltaEventArgs e)
        {
            Log.Debug("Manipulation Delta");
        }

        protected virtual void ProcessorStarted(object sender, Manipulation2DStartedEventArgs e)
        {
            Log.Debug("Manipulation Started");

            // Switches to the interaction render size for the length of the gesture.
            MyScene.RenderDevice.CurrentRenderSizeLimit = PresentationConfiguration.InteractionRenderSize;
        }

        #endregion Protected Methods

        #region Private Methods

        private void ProcessTouchEvent(TouchEvent e, TouchEventArgs args)
        {
            if (args == null)
                throw new ArgumentNullException("args", "Missing TouchEventArgs.");

            // Down
            if (e.Action == TouchEvent.TouchAction.Down)
            {
                // In debug builds only, checks that at most two touches were already captured
                // before this one.
                Debug.Assert(NumCapturedTouchPoints <= 2);

                // Each down replaces SourceElement with this event's source, so all counts and
                // positions come from the element touched last.
                SourceElement = args.Source as UIElement;
                SourceElement.CaptureTouch(args.TouchDevice);
            }

            // Up
            if (e.Action == TouchEvent.TouchAction.Up)
            {
                if (SourceElement != null)
                    SourceElement.ReleaseTouchCapture(args.TouchDevice);
            }

            // Complete?
            if (0 == NumCapturedTouchPoints)
            {
                // With no captured touches the processor raises Completed. Timestamps are DateTime
                // ticks, in 100 ns units.
                _processor.CompleteManipulation(DateTime.Now.Ticks);
                return;
            }

            // Process
            var capturedTouches = SourceElement.TouchesCaptured.Select(touchDevice => new Manipulator2D(touchDevice.Id, (float)touchDevice.GetTouchPoint(SourceElement).Position.X, (float)touchDevice.GetTouchPoint(SourceElement).Position.Y));
            _processor.ProcessManipulators(DateTime.Now.Ticks, capturedTouches);
        }

        #endregion Private Methods
    }
}
