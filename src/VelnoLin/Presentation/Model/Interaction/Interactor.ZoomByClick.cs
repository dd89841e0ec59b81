/*
 * A left click cycles the scene through four zoom states. The first click records the current zoom
 * and panning and zooms in at the cursor, the second zooms in again at the cursor, and the third
 * zooms out one step around the view center. The fourth click restores the recorded zoom and
 * panning and returns to idle. Every step requires a left-button press and a true result from the
 * caller's canExecuteZoom check.
 */
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Presentation.Common.InputEvents;
using VelnoLin.Presentation.Model.Contracts.PrioritizedItems;
using VelnoLin.Presentation.Model.Extensions;
using System;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace VelnoLin.Presentation.Model.Interaction
{
    /// <summary>
    /// Zoom by click-interaction.
    /// 
    /// Triggering:
    /// - left mouse button pressed
    /// 
    /// Direct scene manipulations:
    /// - scale
    /// - Panning
    /// 
    /// </summary>
    public class InteractorZoomByClick : InteractorZoomBase
    {
        /// <summary>
        /// This is the zoom amount for one click. Zoom in passes it as given and zoom out passes it
        /// negated.
        /// </summary>
        private readonly double ZOOM_STEP;
        /// <summary>
        /// baseZoom and basePanning hold the values captured on the first click, so that the fourth
        /// click can undo the whole cycle.
        /// </summary>
        private double baseZoom;
        private Vector basePanning;
        public InteractorZoomByClick(PriorityInfo priority, IMediaFrameModel scene,
            Func<bool> canExecuteZoom, double clickZoomStep = 10, Func<IMediaFrameModel, Rect> getRoiFunc = null)
            : base(priority, scene, getRoiFunc)
        {
            // With the default of 10, the cycle zooms by +10, then +10, then -10, and then resets
            // to the saved values.
            ZOOM_STEP = clickZoomStep;
            var zoomClickInteraction = new ZoomClickInteraction();
            //
            // States
            //
            var idle = CreateState(zoomClickInteraction,
                InteractorResponse.NoInterest,
                "idle");
            // In idle the interactor reports NoInterest, but in the three active states it reports
            // Responsible, so it claims the clicks that follow the first one.
            var zoomIn = CreateState(zoomClickInteraction,
                InteractorResponse.Responsible,
                "zoomStepUp1");
            var zoomOut = CreateState(zoomClickInteraction,
                InteractorResponse.Responsible,
                "zoomStepDown1");
            var zoom = CreateState(zoomClickInteraction,
                InteractorResponse.Responsible,
                "zoomStep2");
            //
            // Initial state
            //
            SetInitialState(InteractionContexts.SelectContext, idle);
            // The cycle starts from idle in only these two interaction contexts.
            SetInitialState(InteractionContexts.PreCreateObjectContext, idle);
            //
            // Transitions
            //
            CreateTransition<MouseEvent>(idle, zoomIn, onEvent: InitialZoomIn,
                canFireEvent: (e) => e.Type == MouseEventType.Down &&
                    e.Button == MouseButtonType.Left &&
                    canExecuteZoom.Invoke());
            // A second click moves to the zoom state and zooms in again, using the new cursor
            // position.
            CreateTransition<MouseEvent>(zoomIn, zoom, onEvent: ZoomIn,
                canFireEvent: (e) => e.Type == MouseEventType.Down &&
                    e.Button == MouseButtonType.Left &&
                    canExecuteZoom.Invoke());
            // The third click zooms out by one step instead of resetting fully.
            CreateTransition<MouseEvent>(zoom, zoomOut, onEvent: ZoomOut,
                canFireEvent: (e) => e.Type == MouseEventType.Down &&
                    e.Button == MouseButtonType.Left &&
                    canExecuteZoom.Invoke());
            // The fourth click returns the machine to idle, so the next click saves a new base
            // zoom and panning.
            CreateTransition<MouseEvent>(zoomOut, idle, onEvent: ZoomOutToBase,
                canFireEvent: (e) => e.Type == MouseEventType.Down &&
                    e.Button == MouseButtonType.Left &&
                    canExecuteZoom.Invoke());
        }

        /// <summary>
        /// Zoom out to initial value and panning.
        /// </summary>
        /// <param name="mouseEvent"></param>
        private void ZoomOutToBase(MouseEvent mouseEvent)
        {
            // This restores both the saved zoom and the saved panning, which also undoes any
            // panning the steps in between caused.
            MyContext.Zoom = baseZoom;
            MyContext.Panning = basePanning;
            // The direct scenes are refreshed only after both values are set.
            UpdateDirectScenes();
        }

        /// <summary>
        /// Zoom in.
        /// </summary>
        /// <param name="mouseEvent"></param>
        private void InitialZoomIn(MouseEvent mouseEvent)
        {
            // The base is captured before the first zoom, so it holds the state from before the
            // cycle began.
            baseZoom = MyContext.Zoom;
            basePanning = MyContext.Panning;
            ZoomIn(mouseEvent);
        }

        /// <summary>
        /// Zoom out.
        /// </summary>
        /// <param name="mouseEvent"></param>
        private void ZoomOut(MouseEvent mouseEvent)
        {
            // Zoom out is centered on the middle of the context's width and height, not on the
            // click.
            Zoom(-ZOOM_STEP, MyContext.Width / 2, MyContext.Height / 2);
        }

        /// <summary>
        /// Zoom in.
        /// </summary>
        /// <param name="mouseEvent"></param>
        private void ZoomIn(MouseEvent mouseEvent)
        {
            // Zoom in is anchored at the click position.
            Zoom(ZOOM_STEP, mouseEvent.X, mouseEvent.Y);
        }
    }
}
