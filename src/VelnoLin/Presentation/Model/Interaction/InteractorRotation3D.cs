/*
 * Turns left-button mouse drags on a 3D volume frame into rotation changes through a small state
 * machine. The interactor idles with no interest until a left press moves it to a responsible
 * start state, which captures the mouse and records the position. The first left-button move to a
 * different point enters the rotating state, and a left release from either state returns to idle
 * and releases capture. Each rotation step adds the scaled pointer delta to the frame's U and Z
 * angles, with _lastPos carrying the previous pointer position between steps.
 */
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Presentation.Common.InputEvents;
using VelnoLin.Presentation.Model.Contracts.PrioritizedItems;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Presentation.Model.Interaction
{
    /// <summary>
    /// Handles mouse based interaction with rotatable items (MPRVs in our case) if no other entity
    ///  handles a specific interaction.
    /// </summary>
    public class InteractorRotation3D : Interactor<IMediaFrameVol3DModel>
    {
        /// <summary>
        /// Updated on press and after every rotation step, so each step uses the movement since the
        /// last event, not since the press.
        /// </summary>
        private Point _lastPos;

        public InteractorRotation3D(PriorityInfo priority, IMediaFrameVol3DModel frame) : base(priority, frame)
        {
            InteractionState stStand = CreateState(new NoSpecificInteraction(), InteractorResponse.NoInterest);

            // Rotierenstart-Status
            InteractionState stRotStart = CreateState(new Rotation3DInteraction(), InteractorResponse.Responsible);
            CreateTransition<MouseEvent>(stStand, stRotStart, me => me.Button == MouseButtonType.Left && MouseEventType.Down == me.Type,  Start);

            // Rotierenstatus
            InteractionState stRot = CreateState(new Rotation3DInteraction(), InteractorResponse.Responsible);
            // The separate start state means a press alone never rotates; DoesItSmell only lets a
            // move leave it when the pointer has really moved.
            CreateTransition<MouseEvent>(stRotStart, stRot, DoesItSmell, Rotate);
            CreateTransition<MouseEvent>(stRot, stRot, me => me.Button == MouseButtonType.Left && me.Type == MouseEventType.Move, Rotate);

            CreateTransition<MouseEvent>(stRot, stStand,  me => me.Button == MouseButtonType.Left && me.Type == MouseEventType.Up, Finish);
            // A release before any movement also ends the interaction, so capture is released in
            // both paths.
            CreateTransition<MouseEvent>(stRotStart, stStand, me => me.Button == MouseButtonType.Left && me.Type == MouseEventType.Up, Finish);

            SetInitialState(InteractionContexts.SelectContext, stStand);

        }

        private void Finish(MouseEvent me)
        {
            ReleaseMouseCapture();
        }

        private void Rotate(MouseEvent me)
        {
            var curr = new Point(me.X, me.Y);
            // A full content width of horizontal travel adds 360 degrees; for example, a width of
            // 400 and a 100 px drag gives 180*100/400*2 = 90.
            double dX = 180 * (curr.X - _lastPos.X) / MyContext.ContentSize.Width * 2;
            // Vertical travel is half as sensitive: a height of 300 and a 30 px drag gives
            // 90*30/300*2 = 18.
            double dY = 90 * (curr.Y - _lastPos.Y) / MyContext.ContentSize.Height * 2;
            Rotation current = MyContext.Rotation;
            // Horizontal drag turns Z, vertical drag turns U, and V is kept as it is.
            MyContext.Rotation = new Rotation(dY + current.U, current.V, dX + current.Z);
            _lastPos = curr;
        }

        private void Start(MouseEvent me)
        {
            CaptureMouse();
            _lastPos = new Point(me.X, me.Y);
        }

        bool DoesItSmell(MouseEvent e)
        {
            if (e.Type != MouseEventType.Move)
                return false;

            if (e.Button != MouseButtonType.Left)
                return false;

            return !_lastPos.Equals(new Point(e.X, e.Y));
        }
    }
}
