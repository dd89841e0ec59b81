/*
 * Base for interactors that route WPF touch input through a ManipulationProcessor2D. ProcessEvent
 * forwards only touch events. Each event captures or releases its touch device on the source
 * element. The positions of all still-captured touches are then fed to the processor, or the
 * manipulation is completed once none remain. Subclasses react by overriding the Started, Delta
 * and Completed hooks. SourceElement, set on every Down, is the shared state that capture,
 * counting and position lookup all depend on.
 */
namespace VelnoLin.Presentation.Model.Interaction
{
    #region using
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
    using VelnoLin.Presentation.Common.InputEvents;
    using VelnoLin.Presentation.Model.Contracts.PrioritizedItems;
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Input.Manipulations;
    #endregion

    public abstract class InteractorTouchManipulation<TFrame>: Interactor<TFrame> where TFrame: class, IMediaFrameModel
    {
        #region field

        /// <summary>
        /// One processor per interactor, keeping the manipulation's state across events. Its
        /// allowed manipulations are fixed at construction.
        /// </summary>
        private readonly ManipulationProcessor2D _processor;
        #endregion

        #region constructor

        protected InteractorTouchManipulation(Manipulations2D supportedManipulations, PriorityInfo priority, TFrame frame) : base(priority, frame)
        {
            _processor = new ManipulationProcessor2D(supportedManipulations);
            _processor.Started += this.ProcessorStarted;
            _processor.Delta += this.ProcessorDelta;
            _processor.Completed += this.ProcessorCompleted;
        }
        #endregion

        #region property

        /// <summary>
        /// Returns 0 before any touch has gone down, so callers need not check SourceElement
        /// themselves.
        /// </summary>
        protected int NumCapturedTouchPoints
        {
            get
            {
                var  source = this.SourceElement;
                if (source == null)
                {
                    return 0;
                }
                return source.TouchesCaptured.Count();
            }
        }
        private UIElement SourceElement{get; set;}
        #endregion

        #region public method

        #region public method - request processing

        public override void ProcessEvent(InputEvent e)
        {
            TouchEvent tevent = e as TouchEvent;
            // Input events of other kinds are ignored without effect.
            if (tevent != null)
            {
                this.ProcessTouchEvent(tevent, tevent.Args as TouchEventArgs);
            }
        }
        #endregion
        #endregion

        #region protected virtual method

        protected virtual void ProcessorCompleted(object sender, Manipulation2DCompletedEventArgs e)
        {

        }

        protected virtual void ProcessorDelta(object sender, Manipulation2DDeltaEventArgs e)
        {

        }

        protected virtual void ProcessorStarted(object sender, Manipulation2DStartedEventArgs e)
        {

        }
        #endregion

        #region private method

        private void ProcessTouchEvent(TouchEvent e, TouchEventArgs args)
        {
            if (args == null)
            {
                // Thrown when a touch event carries arguments that are not TouchEventArgs.
                throw new ArgumentNullException("args", "Missing TouchEventArgs.");
            }

            if (e.Action == TouchEvent.TouchAction.Down)
            {
                // Every Down replaces the element, so later counts and positions refer to
                // whichever element received the latest Down.
                this.SourceElement = args.Source as UIElement;
                this.SourceElement.CaptureTouch(args.TouchDevice);
            }

            if (e.Action == TouchEvent.TouchAction.Up)
            {
                this.SourceElement.ReleaseTouchCapture(args.TouchDevice);
            }

            if (this.NumCapturedTouchPoints != 0)
            {
                // Touch device ids serve as manipulator ids so the processor can follow each
                // finger across calls. Positions are taken relative to SourceElement.
                var manipulators = this.SourceElement.TouchesCaptured.Select(touchDevice => new Manipulator2D(touchDevice.Id, (Single)touchDevice.GetTouchPoint(this.SourceElement).Position.X, (Single)touchDevice.GetTouchPoint(this.SourceElement).Position.Y));
                // DateTime ticks (100 ns units) give the processor the elapsed time between
                // successive calls.
                _processor.ProcessManipulators(DateTime.Now.Ticks, manipulators);
            }
            else
            {
                // Once the last capture is released, completing the manipulation lets the
                // processor raise Completed.
                _processor.CompleteManipulation(DateTime.Now.Ticks);
            }
        }
        #endregion
    }
}
