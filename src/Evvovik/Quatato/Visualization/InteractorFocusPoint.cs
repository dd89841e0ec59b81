/*
 * Lets a left-button drag inside a caller-supplied zone move the focus point by relative steps.
 * Each mouse move becomes a scaled delta from the previous mouse position, and that delta is
 * passed to the scene model's Move. This replaces the absolute placement that the base class
 * performs.
 */
namespace Evvovik.Quatato.Visualization
{
    using System;
    using System.Linq;
    using System.Windows;

    public class InteractorFocusPoint : InteractorMovable
    {
        #region Fields

        private readonly SceneModelFocusPointInteraction _sceneModel;
        private readonly Func<Rect> _getInteractionZone;

        #endregion

        #region Constructors

        public InteractorFocusPoint(PriorityInfo priority, SceneModelFocusPointInteraction sceneModel, Func<Rect> getInteractionZone) : 
            base(priority, sceneModel.Scene, sceneModel, null)
        {
            // This runs after InteractorMovableBase's constructor, so it replaces the 350 set
            // there.
            _delayedUpdateTime = 0;
            _sceneModel = sceneModel;
            _getInteractionZone = getInteractionZone;
        }

        #endregion

        #region Overrides

        protected override bool IsMouseOverMovable(MouseEvent me)
        {
            // The zone is fetched anew on every hit test, so a changing zone is honored without
            // rebuilding the interactor.
            return _getInteractionZone().Contains(new Point(me.X, me.Y));
        }

        protected override void Move(MouseEvent me)
        {
            var diffX = PositionsDifferenceX(me);
            var diffY = PositionsDifferenceY(me);

            // Moving the mouse 10 px right and 5 px up passes (3, -1.5). On the first drag event
            // the base class has just set _lastPos to this same point, so that delta is (0, 0).
            MoveFocusPoint(diffX, diffY);

            _lastPos = new Point(me.X, me.Y);
        }

        #endregion

        #region Methods

        private double PositionsDifferenceX(MouseEvent me)
        {
            return 0.3 * (me.X - _lastPos.X);
        }

        private double PositionsDifferenceY(MouseEvent me)
        {
            return 0.3 * (me.Y - _lastPos.Y);
        }

        private void MoveFocusPoint(double diffX, double diffY)
        {
            _sceneModel.Move(diffX, diffY);
        }
        #endregion
    }
}
