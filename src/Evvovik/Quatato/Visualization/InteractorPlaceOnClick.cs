using System;
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Places an object with one click: in the pre-create context the first left press hands its point (patient
    /// coordinates, depth 0.5 as the point creators take it) to the given action; in the select context it stays idle.
    /// </summary>
    public class InteractorPlaceOnClick : Interactor<Scene>
    {
        public InteractorPlaceOnClick(PriorityInfo priority, Scene scene, Action<Point3D> place) : base(priority, scene)
        {
            var idleState = CreateState(null);
            var waitForClickState = CreateState(null, InteractorResponse.Responsible);

            SetInitialState(InteractionContexts.SelectContext, idleState);
            SetInitialState(InteractionContexts.PreCreateObjectContext, waitForClickState);

            CreateTransition<MouseEvent>(waitForClickState, idleState,
                                         e => e.Type == MouseEventType.MouseDown && e.Button == MouseButtonType.Left,
                                         e => place(MyScene.CanvasToPatient(e.ToPoint(), 0.5)));
        }
    }
}
