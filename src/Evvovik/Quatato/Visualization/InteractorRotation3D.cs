/*
 * Rotates a 3D scene with a left-button drag. Pressing captures the mouse and records the point.
 * The first move to a different point lowers the render size limit and rotates, and later moves
 * keep rotating from the previous point. Release, from either the armed or the rotating state,
 * releases capture, restores the maximum render size and renders again.
 */
using System.Windows;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Visualization.Cursors;

namespace Evvovik.Quatato.Visualization
{
    public class InteractorRotation3D : Interactor<Scene3D>
    {
        /// <summary>
        /// Pointer position at the previous rotation step; each rotation uses the offset from it
        /// and then replaces it.
        /// </summary>
        private Point _lastPos;

        public InteractorRotation3D(PriorityInfo priority, Scene3D scene)
            : base(priority, scene)
        {
            InteractionState idle = CreateState(CustomCursors.Arrow, InteractorResponse.NoInterest);
            InteractionState rotatePrepare = CreateState(CustomCursors.Rotate3D, InteractorResponse.Responsible);
            InteractionState rotate = CreateState(CustomCursors.Rotate3D, InteractorResponse.Responsible);

            SetInitialState(InteractionContexts.SelectContext, idle);

            CreateTransition<MouseEvent>(idle, rotatePrepare,
                e => e.Type == MouseEventType.MouseDown && e.Button == MouseButtonType.Left,
                Start);

            CreateTransition<MouseEvent>(rotatePrepare, rotate, IsRotationStart,
                e =>
                {
                    SetRenderResolution();
                    Rotate(e);
                });

            CreateTransition<MouseEvent>(rotate, rotate,
                e => e.Type == MouseEventType.MouseMove && e.Button == MouseButtonType.Left,
                Rotate);

            CreateTransition<MouseEvent>(rotate, idle,
                e => e.Type == MouseEventType.MouseUp && e.Button == MouseButtonType.Left,
                Finish);

            CreateTransition<MouseEvent>(rotatePrepare, idle,
                e => e.Type == MouseEventType.MouseUp && e.Button == MouseButtonType.Left,
                Finish);
        }

        private void Finish(MouseEvent me)
        {
            ReleaseMouseCapture();

            // This also runs on release without any rotation, when the limit was never lowered.
            MyScene.RenderDevice.CurrentRenderSizeLimit = SceneExtensions.MaximumRenderSize;
            MyScene.RenderScene();
        }

        private void Rotate(MouseEvent me)
        {
            // Vertical movement rotates about X and horizontal movement about Z, scaled by canvas
            // size so a full-height drag gives 180 and a full-width drag 360. For example, on a
            // 400-wide canvas a 100-pixel horizontal move gives 180*100/400*2 = 90.
            m_Scene.RotateBy(
                new Vector3D(
                    90 * (me.Y - _lastPos.Y) / MyScene.RenderDevice.CurrentCanvasDimension.Height * 2.0,
                    0,
                    180 * (me.X - _lastPos.X) / MyScene.RenderDevice.CurrentCanvasDimension.Width * 2.0));

            _lastPos = new Point(me.X, me.Y);
        }

        private void Start(MouseEvent me)
        {
            CaptureMouse();
            _lastPos = new Point(me.X, me.Y);
        }

        private void SetRenderResolution()
        {
            MyScene.RenderDevice.CurrentRenderSizeLimit = PresentationConfiguration.InteractionRenderSize;
        }

        #region Helper methods
        private bool IsRotationStart(MouseEvent e)
        {
            return e.Type == MouseEventType.MouseMove
                      && e.Button == MouseButtonType.Left
                      && !_lastPos.Equals(new Point(e.X, e.Y));
        }
        #endregion Helper methods
    }
}
