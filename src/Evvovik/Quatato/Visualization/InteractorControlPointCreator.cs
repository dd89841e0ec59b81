/*
 * Freehand drawing state machine. In the pre-create context, a left press switches the scene to
 * the create-object context and captures the mouse. Each left-button drag move then adds a point
 * through the shared base actions, and the left release finishes the creator and returns to idle.
 * Button-less moves before the press are consumed in the waiting state.
 */
using System.Windows;
using System.Windows.Media.Media3D;


namespace Evvovik.Quatato.Visualization
{
    public class InteractorControlPointCreator : InteractorControlPointCreatorBase
    {
        public InteractorControlPointCreator(PriorityInfo priority, Scene scene, IControlPointCreator pointCreator) : base(priority, scene, pointCreator)
        {
            _delayedUpdateTime = 350;

            var idleState = CreateState(Cursors.CustomCursors.ActiveFreehandMeasurement, InteractorResponse.CursorChange);
            var waitForFirstPointState = CreateState(Cursors.CustomCursors.ActiveFreehandMeasurement, InteractorResponse.Responsible);
            var addFirstPointState = CreateState(Cursors.CustomCursors.ActiveFreehandMeasurement, InteractorResponse.Responsible);
            var drawState = CreateState(Cursors.CustomCursors.ActiveFreehandMeasurement, InteractorResponse.Responsible);

            // The context chosen at start decides the state. In the select context the interactor
            // idles, and idle has no outgoing transitions here. In the pre-create context it waits
            // for the first press.
            SetInitialState(InteractionContexts.SelectContext, idleState);
            SetInitialState(InteractionContexts.PreCreateObjectContext, waitForFirstPointState);

            // skip events
            CreateTransition<MouseEvent>(waitForFirstPointState, waitForFirstPointState,
                                         e => e.Type == MouseEventType.MouseMove && e.Button == MouseButtonType.None);

            // left down
            CreateTransition<MouseEvent>(waitForFirstPointState, addFirstPointState,
                                         e => (e.Type == MouseEventType.MouseDown && e.Button == MouseButtonType.Left),
                                         e =>
                                             {
                                                 MyScene.Interaction.Context.Current = InteractionContexts.CreateObjectContext;
                                                 CaptureMouse();
                                             });

            // The first point is placed at the first drag position, not where the button went
            // down, because the move event is passed to AddFirstPoint.
            CreateTransition<MouseEvent>(addFirstPointState, drawState, e => e.Type == MouseEventType.MouseMove && e.Button == MouseButtonType.Left, AddFirstPoint);
            // A release before any move ends the drawing as in the draw state, with no point added.
            CreateTransition<MouseEvent>(addFirstPointState, idleState, e => (e.Type == MouseEventType.MouseUp && e.Button == MouseButtonType.Left), Finish);

            // draw
            CreateTransition<MouseEvent>(drawState, drawState, e => e.Type == MouseEventType.MouseMove && e.Button == MouseButtonType.Left, AddNewPoint);

            // finish
            CreateTransition<MouseEvent>(drawState, idleState, e => (e.Type == MouseEventType.MouseUp && e.Button == MouseButtonType.Left),  Finish);
        }

        /// <summary>
        /// Exists as a named handler for the first drag move. It adds the point exactly as every
        /// later move does.
        /// </summary>
        private void AddFirstPoint(MouseEvent me)
        {
            AddNewPoint(me);
        }
    }
}
