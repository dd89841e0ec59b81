/*
 * Moves the box ROI focus point by a movement delta given in the current slice's own axes, then
 * drives an endo layout interaction. RoiPositionDeltaFunction turns the delta into a world
 * position and converts it with RegionOfInterest.WorldToRoi. It writes the result through the base
 * class's typed FocusPoint, which stores it back on the shared context, and then starts or
 * finishes the interaction according to the interaction state.
 */
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Presentation.Scenes3D.Extensions;
using Evvovik.Quatato.Visualization;
using System.Windows;
using System.Windows.Media.Media3D;

namespace VelnoLin.Presentation.Scenes3D.Scenes
{
    /// <summary>
    /// Scene for displaying a 2D slice of a <see cref="IMediaFrameVolSliceProjection"/> using the boxroi as focus point.
    /// </summary>
    public class FenterixBoxRoiScene : FenterixScene2DSlice<IBoxRoiFocusPoint>
    {
        private readonly IMediaFrameVolSliceProjection _context;

        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixBoxRoiScene" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public FenterixBoxRoiScene(IMediaFrameVolSliceProjection context) : base(context)
        {
            _context = context;
        }

        /// <inheritdoc />
        public override void RoiPositionDeltaFunction(Vector3D movementDiff, InteractionStateEnum interactionState)
        {
            // The new position is computed from the context's current focus point, so repeated
            // calls add up the deltas.
            var newPosition = CalculateNewRoiPosition(movementDiff);
            FocusPoint = FocusPoint.ChangeRoiPosition(newPosition);

            OnRoiPositionChanged(interactionState);
        }

        private Point3D CalculateNewRoiPosition(Vector3D movementDiff)
        {
            var effectiveSlice = _context.EffectiveSlice;
            // X moves along the slice's U axis, Y against its V axis, and Z along U×V, the slice
            // normal. For example, with U=(1,0,0), V=(0,1,0) and delta (2,3,1), the offset is
            // (2,-3,1).
            var uDiff = effectiveSlice.U * movementDiff.X;
            effectiveSlice = _context.EffectiveSlice;
            var vDiff = effectiveSlice.V * movementDiff.Y;
            effectiveSlice = _context.EffectiveSlice;
            var wDiff = Vector3D.CrossProduct(effectiveSlice.U, effectiveSlice.V) * movementDiff.Z;

            var currentPosition = _context.FocusPoint.Position;
            var newPosition = currentPosition + uDiff - vDiff + wDiff;

            // The world position is converted with RegionOfInterest.WorldToRoi, because
            // ChangeRoiPosition is given the converted point rather than the world point.
            return RegionOfInterest.WorldToRoi(newPosition);
        }

        private void OnRoiPositionChanged(InteractionStateEnum interactionState)
        {
            // Only an EndoLayoutInteraction is notified. Any other interaction leaves the move
            // applied, but no interaction mode is set.
            if (!(_context.Interaction is EndoLayoutInteraction interaction))
                return;

            // The mode is set on every call, including Moving-type states that neither start nor
            // finish the interaction.
            interaction.EndoInteractionMode = EndoLayoutInteraction.EndoInteractionModeEnum.ENDO_FOCUSPOINT_MOVEMENT;
            switch (interactionState)
            {
                case InteractionStateEnum.Starting:
                    interaction.Start();
                    break;
                case InteractionStateEnum.Finishing:
                    interaction.Finish();
                    break;
            }
        }
    }
}
