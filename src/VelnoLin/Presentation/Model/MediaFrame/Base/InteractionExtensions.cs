/*
 * Picks the mouse cursor for an interaction object, and for some interactions the choice depends
 * on whether the interaction is active. A static table keyed by runtime type holds one
 * cursor-choosing delegate per interaction type. ToCursor looks up that delegate, calls it with
 * the active flag, and falls back to the not-allowed cursor when the type has no entry or the
 * delegate returns null.
 */
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Presentation.Common.Cursors;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;

namespace VelnoLin.Presentation.Model.MediaFrame.Base
{
    public static class InteractionExtensions
    {
        /// <summary>
        /// Keys are compared as exact Type objects, so a subclass of a listed interaction finds no
        /// entry. Some delegates ignore the flag and always return one cursor, while others choose
        /// between active and inactive variants. Both clipping interaction types map to the same
        /// pair of clipping cursors.
        /// </summary>
        private static IDictionary<Type, Func<bool, Cursor>> _cursorConfiguration = new Dictionary<Type, Func<bool, Cursor>>()
        {
            {
                typeof(BrightnessContrastAdjustmentInteraction),
                isActive => CustomCursors.BrightnessContrastAdjustment
            },
            {
                typeof(AngleMeasurementInteraction),
                isActive => isActive ? CustomCursors.ActiveAngleMeasurement : CustomCursors.InactiveAngleMeasurement
            },
            {
                typeof(DensityMeasurementInteraction),
                isActive => isActive ? CustomCursors.ActiveDensityMeasurement : CustomCursors.InactiveDensityMeasurement
            },
            {
                typeof(DistanceMeasurementInteraction),
                isActive => isActive ? CustomCursors.ActiveDistanceMeasurement : CustomCursors.InactiveDistanceMeasurement
            },
            {
                typeof(FreeLineDrawingInteraction),
                isActive => isActive ? CustomCursors.ActiveFreehandMeasurement : CustomCursors.InactiveFreehandMeasurement
            },
            {
                typeof(ReferenceMeasurementInteraction),
                isActive => isActive ? CustomCursors.ActiveReferenceMeasurement : CustomCursors.InactiveReferenceMeasurement
            },
            {
                typeof(FreeTextInteraction),
                isActive => isActive ? CustomCursors.ActiveFreeTextAnnotation : CustomCursors.InactiveFreeTextAnnotation
            },
            {
                typeof(Clipping3DInteraction),
                isActive => isActive ? CustomCursors.ActiveClipping3D : CustomCursors.InactiveClipping3D
            },
            {
                typeof(Clipping3DViewAlignedInteraction),
                isActive => isActive ? CustomCursors.ActiveClipping3D : CustomCursors.InactiveClipping3D
            },
            {
                typeof(GrayscaleInteraction),
                isActive => Cursors.Arrow
            },
            {
                typeof(Rotation3DInteraction),
                isActive => CustomCursors.Rotate3D
            },
            {
                typeof(TiltHorizontalInteraction),
                isActive => CustomCursors.TiltHorizontal
            },
            {
                typeof(TiltVerticalInteraction),
                isActive => CustomCursors.TiltVertical
            },
            {
                typeof(EndoLayoutInteraction),
                isActive => Cursors.Arrow
            },
            {
                typeof(ZoomClickInteraction),
                isActive => Cursors.Arrow
            },
            {
                typeof(TransferFunctionInteraction),
                isActive => Cursors.Arrow
            },
            {
                typeof(STLEditorInteraction),
                isActive => Cursors.Arrow
            }
        };

        /// <summary>
        /// For example, an AngleMeasurementInteraction with isActive true yields
        /// ActiveAngleMeasurement, and with false yields InactiveAngleMeasurement. A
        /// BrightnessContrastAdjustmentInteraction gets the same cursor either way. Passing a null
        /// interaction throws at GetType.
        /// </summary>
        public static Cursor ToCursor(this IInteraction interaction, bool isActive)
        {
            // The ternary returns either the table's delegate or a fallback lambda that ignores
            // its argument, so Invoke always runs. The trailing ?? catches a listed delegate whose
            // cursor property returns null.
            return (_cursorConfiguration.TryGetValue(interaction.GetType(), out var cursor)
                    ? cursor
                    : active => CustomCursors.NotAllowedInteraction)
                .Invoke(isActive)
                ?? CustomCursors.NotAllowedInteraction;
        }
    }
}
