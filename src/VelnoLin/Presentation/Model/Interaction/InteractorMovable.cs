using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Common.InputEvents;
using VelnoLin.Presentation.Model.Contracts.PrioritizedItems;
using System;
using System.Collections.Generic;
using System.Windows;

namespace VelnoLin.Presentation.Model.Interaction
{
    /// <summary>Interactor for movement of a movable item within given area </summary>
    /// <typeparam name="TFrame">Type of watched scene</typeparam>
    public abstract class InteractorMovable<TFrame> : InteractorMovableBase<TFrame>
        where TFrame : class, IMediaFrameModel
    {
        /// <summary>
        /// Null when no bounds were given; the value is stored but not consulted here.
        /// </summary>
        private readonly Func<IEnumerable<Point>> _boundsFunc;
        protected Func<IEnumerable<Point>> BoundsFunc => _boundsFunc;

        /// <summary>Constructor of InteractorMovable object</summary>
        /// <param name="priority">Initial priority</param>
        /// <param name="frame">Monitored container to react to changes</param>
        /// <param name="idleCursor">Cursor interaction applied when movable is idle </param>
        /// <param name="hoverCursor">Cursor interaction applied when cursor hovers the movable </param>
        /// <param name="startCursor">Cursor interaction applied when movement was not started yet </param>
        /// <param name="moveCursor">Cursor interaction applied movement is ongoing </param>
        protected InteractorMovable(PriorityInfo priority, TFrame frame,
            IInteraction idleCursor, 
            IInteraction hoverCursor, 
            IInteraction startCursor,
            IInteraction moveCursor,
            Func<IEnumerable<Point>> boundsFunc = null )
            :base( priority, frame, idleCursor, hoverCursor, startCursor, moveCursor )
        {
            _boundsFunc = boundsFunc;
        }

        /// <inheritdoc />
        protected override bool CanMoveTo(Point p)
        {
            // Any target is accepted here; derived types can override to enforce bounds.
            return true;
        }

        /// <inheritdoc />
        protected override void Abort(KeyEvent e)
        {
        }

        /// <inheritdoc />
        protected override void MoveToHover(MouseEvent me)
        {
            // Going back to hover ends the drag, so the mouse capture is released.
            ReleaseMouseCapture();
        }

        /// <inheritdoc />
        protected override void MoveToMove(MouseEvent me)
        {
            // Each move step is delegated to the derived type, which decides how the item follows
            // the cursor.
            Move(me);
        }

        protected abstract void Move(MouseEvent me);


    }
}
