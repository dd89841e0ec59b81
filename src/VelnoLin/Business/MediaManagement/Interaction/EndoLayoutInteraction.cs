/*
 * Passes axis-rotation requests from callers to subscribers of PerformInteraction and stores a
 * mode value that picks rotation or focus-point movement. RotateAroundAxis is the only code that
 * raises the event, and each add or remove replaces the weak handler list with a new one.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Tools.Weak;

namespace VelnoLin.Business.MediaManagement.Interaction
{
    public class EndoLayoutInteraction : InteractionBase
    {
        /// <summary>
        /// Seeded through CombineUnique with a do-nothing handler before any subscriber is added.
        /// </summary>
        private WeakMulticastDelegate _rotateAroundAxisHandlers = WeakMulticastDelegate.CombineUnique(null, new Action<AxisRotationRequest>(axisRotationRequest => { }));
        private EndoInteractionModeEnum _endoInteractionMode;

        /// <summary>
        /// Subscribers are held through WeakMulticastDelegate; CombineUnique is used on add, so
        /// adding the same handler again is meant to be ignored.
        /// </summary>
        public event Action<AxisRotationRequest> PerformInteraction
        {
            add => _rotateAroundAxisHandlers = WeakMulticastDelegate.CombineUnique(_rotateAroundAxisHandlers, value);
            remove => _rotateAroundAxisHandlers = WeakMulticastDelegate.Remove(_rotateAroundAxisHandlers, value);
        }

        /// <summary>
        /// Plain stored value; nothing in this class reads it.
        /// </summary>
        public EndoInteractionModeEnum EndoInteractionMode
        {
            get => _endoInteractionMode;
            set => _endoInteractionMode = value;
        }

        /// <summary>
        /// The ?. skips the call when the handler list is null.
        /// </summary>
        public void RotateAroundAxis(AxisRotationRequest axisRotationRequest)
        {
            _rotateAroundAxisHandlers?.InvokeSafe(axisRotationRequest);
        }

        /// <summary>
        /// ENDO_ROTATION is value 0, so a new instance starts in that mode.
        /// </summary>
        public enum EndoInteractionModeEnum
        {
            ENDO_ROTATION,
            ENDO_FOCUSPOINT_MOVEMENT,
        }
    }
}
