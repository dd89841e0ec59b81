/*
 * Scrolls a 2D slice scene model with vertical left-button drags and Up/Down key releases, and
 * jumps on double-click. Pressing stores the pointer Y. A move in the armed or scrolling state
 * captures the mouse and scrolls by the Y offset. A double-click jumps to the clicked point
 * converted to patient coordinates, and release updates affected scenes and releases capture. Drag
 * scrolls refresh scenes through UpdateScenesInTwoPhases, while key scrolls and jumps call
 * UpdateAffectedScenes.
 */
using System.Windows;
using System.Windows.Input;

namespace Evvovik.Quatato.Visualization
{
    public class InteractorScroll : Interactor<Scene2DSlice>
    {
        private readonly SceneModelFocusPoint2DSlice _sceneModel;
        /// <summary>
        /// Pointer Y of the previous scroll step, set on press and after each drag scroll.
        /// </summary>
        private double _lastPos;

        public InteractorScroll(PriorityInfo priority, SceneModelFocusPoint2DSlice sceneModel)
            : base(priority, sceneModel.Scene)
        {
            _delayedUpdateTime = 350;
            _sceneModel = sceneModel;
            InteractionState idle = CreateState(System.Windows.Input.Cursors.Arrow, InteractorResponse.NoInterest);
            InteractionState scrollPrepare = CreateState(System.Windows.Input.Cursors.SizeNS, InteractorResponse.Responsible);
            InteractionState scroll = CreateState(System.Windows.Input.Cursors.SizeNS, InteractorResponse.Responsible);

            SetInitialState(InteractionContexts.SelectContext, idle);

            CreateTransition<MouseEvent>(idle, scrollPrepare,
                e => e.Type == MouseEventType.MouseDown && e.Button == MouseButtonType.Left,
                e => _lastPos = e.Y);

            // A double-click ends the armed state with a jump instead of a scroll.
            CreateTransition<MouseEvent>(scrollPrepare, idle,
                e => e.Type == MouseEventType.MouseDoubleClick && e.Button == MouseButtonType.Left,
                Jump);

            CreateTransition<MouseEvent>(scrollPrepare, scroll,
                e => e.Type == MouseEventType.MouseMove && e.Button == MouseButtonType.Left,
                FirstScroll);

            CreateTransition<MouseEvent>(scroll, scroll,
                e => e.Type == MouseEventType.MouseMove && e.Button == MouseButtonType.Left,
                NonFirstScroll);

            CreateTransition<MouseEvent>(scrollPrepare, idle,
                e => e.Type == MouseEventType.MouseUp && e.Button == MouseButtonType.Left,
                e =>
                {
                    UpdateAffectedScenes();
                    ReleaseMouseCapture();
                });

            CreateTransition<MouseEvent>(scroll, idle,
                e => e.Type == MouseEventType.MouseUp && e.Button == MouseButtonType.Left,
                e =>
                {
                    UpdateAffectedScenes();
                    ReleaseMouseCapture();
                });


            // Here the Scroll method group resolves to the KeyEvent overload, since the transition
            // expects a KeyEvent handler.
            CreateTransition<KeyEvent>(idle, idle,
                e => e.Type == KeyEventType.KeyUp && e.Key == Key.Up,
                Scroll);

            CreateTransition<KeyEvent>(idle, idle,
                e => e.Type == KeyEventType.KeyUp && e.Key == Key.Down,
                Scroll);
        }

        private void Jump(MouseEvent me)
        {
            _sceneModel.Jump(MyScene.CanvasToPatient(new Point(me.X, me.Y)));
            UpdateAffectedScenes();
        }

        private void FirstScroll(MouseEvent e)
        {
            Scroll(e);
        }

        private void NonFirstScroll(MouseEvent e)
        {
            CaptureMouse();
            Scroll(e);
        }

        private void Scroll(MouseEvent e)
        {
            CaptureMouse();
            // Scrolls 0.1 per pixel of vertical movement; for example, dragging from Y 100 to Y
            // 120 scrolls by 2.0.
            _sceneModel.ScrollBy(0.1 * (e.Y - _lastPos));
            _lastPos = e.Y;
            UpdateScenesInTwoPhases();
        }

        private void Scroll(KeyEvent e)
        {
            // Each key release scrolls a fixed 0.3, negated for Up, so Up and Down move in
            // opposite directions.
            double direction = 0.3;
            if (e.Key == Key.Up)
                direction *= -1;

            _sceneModel.ScrollBy(direction);
            UpdateAffectedScenes();
        }
    }
}
