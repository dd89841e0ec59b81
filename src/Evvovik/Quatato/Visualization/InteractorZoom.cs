/*
 * Zooms a scene by right-button drag about the canvas centre, or by mouse wheel about the pointer.
 * Pressing captures the mouse and stores Y, and each move zooms by the upward pixel offset.
 * Release lets go of the capture and updates affected scenes. Wheel events in the idle state zoom
 * directly.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Evvovik.Quatato.Visualization
{
    public class InteractorZoom : Interactor<Scene>
    {
        private double _lastPos;

        public InteractorZoom(PriorityInfo priority, Scene scene)
            : base(priority, scene)
        {
            InteractionState idle = CreateState(System.Windows.Input.Cursors.Arrow, InteractorResponse.NoInterest, "idle");
            InteractionState zoom = CreateState(System.Windows.Input.Cursors.SizeNS, InteractorResponse.Responsible, "zoom");

            SetInitialState(InteractionContexts.SelectContext, idle);
            SetInitialState(InteractionContexts.PreCreateObjectContext, idle);

            CreateTransition<MouseEvent>(idle, zoom,
                e => e.Type == MouseEventType.MouseDown && e.Button == MouseButtonType.Right,
                Start);

            CreateTransition<MouseEvent>(zoom, zoom,
                e => e.Type == MouseEventType.MouseMove && e.Button == MouseButtonType.Right,
                DragZoom);

            CreateTransition<MouseEvent>(zoom, idle,
                e => e.Type == MouseEventType.MouseUp && e.Button == MouseButtonType.Right,
                Finish);

            CreateTransition<MouseEvent>(idle, idle,
                e => e.Type == MouseEventType.MouseWheel && e.Button == MouseButtonType.None,
                WheelZoom);
        }

        private void DragZoom(MouseEvent me)
        {
            // Moving the pointer up lowers Y and gives a positive delta, which zooms with a scale
            // above 1.
            double delta = _lastPos - me.Y;
            Size cnvSize = MyScene.RenderDevice.CurrentCanvasDimension;
            Zoom(delta, cnvSize.Width / 2, cnvSize.Height / 2);
            _lastPos = me.Y;
        }

        private void Finish(MouseEvent me)
        {
            ReleaseMouseCapture();
            UpdateAffectedScenes();
        }

        private void Start(MouseEvent me)
        {
            CaptureMouse();
            _lastPos = me.Y;
        }

        private void WheelZoom(MouseEvent me)
        {
            // A wheel delta of 120 gives a zoom delta of 2.0 here.
            Zoom(2.0 * me.Delta / 120.0, me.X, me.Y);
        }

        private void Zoom(double delta, double canvasFocusX, double canvasFocusY)
        {
            // A zero delta keeps scale 1. The growth factor is 1/0.975, so equal positive and
            // negative deltas cancel; for example, delta 2 gives about 1.052 and delta -2 gives
            // 0.950625.
            double scale = 1;
            if (delta < 0)
            {
                scale = Math.Pow(0.975, -delta);
            }
            else if (delta > 0)
            {
                scale = Math.Pow(1.0256410256410258, delta);
            }
            MyScene.BoundedZoomAt(scale, new Point(canvasFocusX, canvasFocusY));
            UpdateDirectScenes();
            // Renders through the engine immediately after each zoom step rather than deferring
            // it.
            MyScene.RenderDevice.Engine.SynchronizeNextRenderPass();
            MyScene.RenderDevice.Engine.Render();
        }
    }
}
