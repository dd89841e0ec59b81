/*
 * Pans a scene by mouse drag, using a state machine built in the constructor. In the select and
 * pre-create contexts, pressing the middle button arms panning. Panning starts only once the
 * pointer moves off the press point, then each move pans by its pixel offset and release ends it.
 * In the pan context the left button pans directly. While panning, the render size is capped to
 * the interaction size and the mouse is captured; on release both are undone and the scene is
 * rendered again.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Visualization
{
    public class InteractorPanning : Interactor<Scene>
    {
        /// <summary>
        /// Pointer position of the previous step; set on press and at pan start, then advanced
        /// after every pan so each move applies only its own offset.
        /// </summary>
        private Point _currentPosition;

        public InteractorPanning(PriorityInfo priority, Scene scene)
            : base(priority, scene)
        {
            InteractionState idle = CreateState(System.Windows.Input.Cursors.Arrow, InteractorResponse.NoInterest);
            InteractionState panningPrepare = CreateState(null, InteractorResponse.Responsible);
            InteractionState panning = CreateState(System.Windows.Input.Cursors.ScrollAll, InteractorResponse.Responsible);

            SetInitialState(InteractionContexts.SelectContext, idle);
            SetInitialState(InteractionContexts.PreCreateObjectContext, idle);

            CreateTransition<MouseEvent>(idle, panningPrepare,
                e => e.Type == MouseEventType.MouseDown && e.Button == MouseButtonType.Middle,
                IdleToPanningPrepare);

            // A release of any button leaves the armed state, so a middle click without movement
            // never pans.
            CreateTransition<MouseEvent>(panningPrepare, idle,
                e => e.Type == MouseEventType.MouseUp,
                PanningPrepareToIdle);

            CreateTransition<MouseEvent>(panningPrepare, panning, IsPanningStart,
                ToPanning);

            CreateTransition<MouseEvent>(panning, panning,
                e => e.Type == MouseEventType.MouseMove && e.Button == MouseButtonType.Middle,
                Panning);

            CreateTransition<MouseEvent>(panning, idle,
                e => e.Type == MouseEventType.MouseUp && e.Button == MouseButtonType.Middle,
                PanningToIdle);


            // The pan context uses its own pair of states: idle only changes the cursor, and the
            // left button drives the same pan handlers.
            InteractionState panContextIdle = CreateState(System.Windows.Input.Cursors.ScrollAll, InteractorResponse.CursorChange);
            InteractionState panContextPanning = CreateState(System.Windows.Input.Cursors.ScrollAll, InteractorResponse.Responsible);

            SetInitialState(InteractionContexts.PanContext, panContextIdle);

            CreateTransition<MouseEvent>(panContextIdle, panContextPanning,
                e => e.Type == MouseEventType.MouseDown && e.Button == MouseButtonType.Left,
                ToPanning);

            CreateTransition<MouseEvent>(panContextPanning, panContextPanning,
                e => e.Type == MouseEventType.MouseMove && e.Button == MouseButtonType.Left,
                Panning);

            CreateTransition<MouseEvent>(panContextPanning, panContextIdle,
                e => e.Type == MouseEventType.MouseUp && e.Button == MouseButtonType.Left,
                PanningToIdle);
        }

        protected virtual void IdleToPanningPrepare(MouseEvent e)
        {
            _currentPosition = new Point(e.X, e.Y);
        }

        protected virtual void PanningPrepareToIdle(MouseEvent e)
        {
        }

        protected virtual void ToPanning(MouseEvent e)
        {
            MyScene.RenderDevice.CurrentRenderSizeLimit = PresentationConfiguration.InteractionRenderSize;
            _currentPosition = new Point(e.X, e.Y);
            CaptureMouse();
        }

        protected virtual void Panning(MouseEvent e)
        {
            var newPosition = new Point(e.X, e.Y);
            // Example: moving from (100, 50) to (110, 45) gives an offset of (10, -5), which is
            // passed to BoundedPan.
            Vector panningDiff = newPosition - _currentPosition;
            MyScene.BoundedPan(panningDiff);
            UpdateDirectScenes();
            _currentPosition = newPosition;
        }

        protected virtual void PanningToIdle(MouseEvent e)
        {
            e.EventArgs.Handled = true;
            ReleaseMouseCapture();

            // Restores the full render size that ToPanning capped, then renders once more so the
            // final frame is drawn without the interaction cap.
            MyScene.RenderDevice.CurrentRenderSizeLimit = SceneExtensions.MaximumRenderSize;
            MyScene.RenderScene();
        }
        #region Helper method
        private bool IsPanningStart(MouseEvent e)
        {
            // Requiring a point different from the press point stops a move event at the press
            // position from starting a pan.
            return e.Type == MouseEventType.MouseMove
                        && e.Button == MouseButtonType.Middle
                        && !_currentPosition.Equals(new Point(e.X, e.Y));
        }
        #endregion Helper method
    }
}
