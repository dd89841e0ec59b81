/*
 * Focus point annotation with a horizontal and a vertical interaction axis, each with its own
 * color and enable flag, plus a center offset and a maximum length for the interaction lines. Only
 * Appearance and the two line thicknesses are settable; every other member is read-only state
 * supplied by the implementation.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaAspects;
using System.Windows.Media;

namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    public interface IFocusPointAnnotationModel : IColoredAnnotationModel, IContainsColor, IContainsThickness
    {
        FocusPointAppearance Appearance { get; set; }

        double FocusPointLineCenterOffset { get; }

        double FocusPointInteractionLineMaxLength { get; }

        bool IsHorizontalAxisInteractionEnabled { get; }

        bool IsVerticalAxisInteractionEnabled { get; }

        bool IsEndoModusSliceRotationEnabled { get; }

        Color HorizontalAxisColor { get; }

        Color VerticalAxisColor { get; }

        bool IsFocusPointDeactivated { get; }

        double FocusPointLineThickness { get; set; }
        double FocusPointInteractorLineThickness { get; set; }
    }

    /// <summary>
    /// Values follow declaration order: Full is 0, Small 1 and Invisible 2.
    /// </summary>
    public enum FocusPointAppearance
    {
        Full,
        Small,
        Invisible,
    }
}
