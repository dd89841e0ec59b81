/*
 * Lets a left-button drag inside a volume panorama frame move the focus point's region of
 * interest. Pressing the left button goes from idle to select, and releasing it or leaving the
 * frame goes back to idle. The first left-button move goes from select to jump and calls Jump.
 * Jump projects the mouse position, swaps its Y and Z, and repositions the region only when the
 * point lies inside it.
 */
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Presentation.Common.InputEvents;
using VelnoLin.Presentation.Model.Contracts.PrioritizedItems;
using System.Windows.Media.Media3D;

namespace VelnoLin.Presentation.Model.Interaction
{
    /// <summary>Interactor jumping to a certain position within scene</summary>
    public class InteractorJumpable : Interactor<IMediaFrameVolPanoramaModel>
    {
        /// <summary>Constructor of InteractorJumpable.cs object</summary>
        /// <param name="priority">Priority</param>
        /// <param name="frame">Monitored panorama frame</param>
        public InteractorJumpable(PriorityInfo priority, IMediaFrameVolPanoramaModel frame)
            : base(priority, frame)
        {
            // Idle reports no interest, so other interactors can handle events while no selection
            // is underway.
            var idleState = CreateState(new NoSpecificInteraction(), InteractorResponse.NoInterest);
            var selectState = CreateState(new NoSpecificInteraction(), InteractorResponse.Responsible);
            // Jump is only an entry action, and jumpState has no Move transition, so each
            // press-drag jumps once, on its first left-button move.
            var jumpState = CreateState(new NoSpecificInteraction(), InteractorResponse.Responsible);

            // Start selection
            CreateTransition<MouseEvent>(idleState, selectState, 
                e => e.Type == MouseEventType.Down && e.Button == MouseButtonType.Left,
                e => { });

            // Abort selection
            CreateTransition<MouseEvent>(selectState, idleState, 
                e => e.Type == MouseEventType.Up && e.Button == MouseButtonType.Left, 
                e => { });

            // Leaving the frame during selection aborts without any jump.
            CreateTransition<MouseEvent>(selectState, idleState, 
                e => e.Type == MouseEventType.Leave, 
                e => { });

            // Start jump
            CreateTransition<MouseEvent>(selectState, jumpState, 
                e => e.Type == MouseEventType.Move && e.Button == MouseButtonType.Left, 
                Jump);

            // End jump
            CreateTransition<MouseEvent>(jumpState, idleState,
                e => e.Type == MouseEventType.Up && e.Button == MouseButtonType.Left,
                e => { });

            // The machine starts idle in the select context.
            SetInitialState(InteractionContexts.SelectContext, idleState);
        }

        private void Jump(MouseEvent me)
        {
            // Mouse X and Y are projected at a fixed content depth of 0.5.
            Point3D p = MyContext.ContentToProjection(new Point3D(me.X, me.Y, 0.5));
            // Swapping Y and Z maps the projection point (1,2,3) to (1,3,2) before the region
            // test.
            double z = p.Z;
            p.Z = p.Y;
            p.Y = z;
            // A point outside the region is ignored, leaving the focus point unchanged and no
            // scene refreshed.
            if (MyContext.FocusPoint.Roi.IsRoiPointInside(p))
            {
                MyContext.FocusPoint = this.MyContext.FocusPoint.ChangeRoiPosition(p);
                // Scenes are refreshed only after the focus point actually changed.
                UpdateAffectedScenes();
            }
        }
    }
}
