/*
 * State machine that moves the region of interest to a double-clicked position. A left press
 * enters the wait state, and a release or any move returns to idle. A left double-click that
 * arrives while waiting triggers the jump, and the next left release goes back to idle.
 */
using System.Windows;
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Interactor implementing a state machine
    /// click anywhere and jump to selected position
    /// </summary>
    public class InteractorJumpable : Interactor<Scene2DProjectionSplineRoi>
    {
        public InteractorJumpable(PriorityInfo priority, Scene2DProjectionSplineRoi scene) : base(priority, scene)
        {
            // No cursors are given for these states.
            var idleState = CreateState(null, InteractorResponse.CursorChange);
            var waitState = CreateState(null, InteractorResponse.Responsible);
            var jumpState = CreateState(null, InteractorResponse.Responsible);

            //create transition
            CreateTransition<MouseEvent>(idleState, waitState,
                    e => (e.Type == MouseEventType.MouseDown && e.Button == MouseButtonType.Left),
                    e => { 
                    });

            CreateTransition<MouseEvent>(waitState, idleState,
                    e => e.Type == MouseEventType.MouseUp && e.Button == MouseButtonType.Left, e => { });

            CreateTransition<MouseEvent>(waitState, idleState, e => e.Type == MouseEventType.MouseMove, e => { });
            CreateTransition<MouseEvent>(waitState, jumpState, e => e.Type == MouseEventType.MouseDoubleClick && e.Button == MouseButtonType.Left, Jump);
            CreateTransition<MouseEvent>(jumpState, idleState, e => e.Type == MouseEventType.MouseUp && e.Button == MouseButtonType.Left, e => { });

            SetInitialState(InteractionContexts.SelectContext, idleState);
        }


        private void Jump(MouseEvent me)
        {
            // Uses the single-argument CanvasToPatient overload, unlike the 0.5 calls in the
            // creator interactors.
            var newPosition = MyScene.CanvasToPatient(new Point(me.X, me.Y));

            //MyScene.CanvasToPatient erzeugt zufälligerweise eine Y-Z Achse-vertauschte 3D-Position (ein Bug), deswegen wieder zurücktauschen
            double tmp = newPosition.Z;
            newPosition.Z = newPosition.Y;
            newPosition.Y = tmp;

            // A position outside the region of interest is ignored without feedback, and no scenes
            // are updated.
            if (MyScene.RegionOfInterest.IsRoiPointInside(newPosition))
            {
                MyScene.ChangeRoiPosition(newPosition);
                UpdateAffectedScenes();
            }
        }
    }
}
