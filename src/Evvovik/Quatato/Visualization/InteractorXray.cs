/*
 * Shows an x-ray effect at the mouse while Space is held. Pressing Space sets the IXrayable's
 * radius from PresentationConfiguration. Each mouse move then x-rays at the cursor and re-renders
 * the visible scenes, and releasing Space sets the radius back to 0.
 */
namespace Evvovik.Quatato.Visualization
{
    using System.Windows.Input;

    public class InteractorXray : Interactor
    {
        #region Fields

        private readonly IXrayable _xrayable;
        private readonly int _radius;
        /// <summary>
        /// True only when this instance set the radius, so a Space release undoes only its own
        /// change.
        /// </summary>
        private bool _activated;

        #endregion

        #region Constructors

        public InteractorXray(PriorityInfo priority, Scene scene, IXrayable xrayable)
			: base(priority, scene)
        {
            _xrayable = xrayable;
            _delayedUpdateTime = 350;
            _radius = PresentationConfiguration.RadiusXrayMouse;

            // Conditions
            var mouseMoved = new System.Func<MouseEvent, bool>(e => e.Type == MouseEventType.MouseMove);
            var spacePressed = new System.Func<KeyEvent, bool>(e => e.Type == KeyEventType.KeyDown && e.Key == Key.Space);
            var spaceReleased = new System.Func<KeyEvent, bool>(e => e.Type == KeyEventType.KeyUp && e.Key == Key.Space);

            // Create States
            var idle = CreateState(System.Windows.Input.Cursors.Arrow);
			var activeXray = CreateState(System.Windows.Input.Cursors.Arrow, InteractorResponse.NoInterest);

            // Create Transitions
            CreateTransition<MouseEvent>(idle, idle, mouseMoved, Hover);
            CreateTransition<KeyEvent>(idle, activeXray, spacePressed, ActivateXRay);
			
			CreateTransition<MouseEvent>(activeXray, activeXray, mouseMoved, Hover);
            CreateTransition<KeyEvent>(activeXray, idle, spaceReleased, DeactivateXray);

			SetInitialState (InteractionContexts.SelectContext, idle);
        }

        #endregion

        #region Functions

        private void ActivateXRay(KeyEvent keyEvent)
        {
            if (_xrayable == null)
                return;

            // If the radius already equals the configured value, _activated stays false and the
            // later release leaves the radius as it is.
            if (_xrayable.Radius == _radius)
                return;

            _activated = true;
		    _xrayable.Radius = _radius;
        }

        private void Hover(MouseEvent e)
        {
            // A radius of 0 or less means the x-ray is off, so the move does nothing.
            if (_xrayable == null || _xrayable.Radius <= 0)
                return;

            _xrayable.DoXray(new System.Windows.Point(e.X, e.Y));
        	Scene.RenderVisibleScenes();
        }

        private void DeactivateXray(KeyEvent e)
        {
            if (!_activated)
                return;

            _activated = false;
            _xrayable.Radius = 0;
            // This runs after the radius is set to 0, so the pass x-rays with a zero radius at the
            // default point (0, 0).
            _xrayable.DoXray(new System.Windows.Point());
            Scene.RenderVisibleScenes();
        }

        #endregion
    }
}
