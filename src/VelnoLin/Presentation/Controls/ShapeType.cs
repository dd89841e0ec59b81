/*
 * Lists nine shape variants, from Default through combinations of left, right and inversed sides.
 */
namespace VelnoLin.Presentation.Controls
{
    public enum ShapeType
    {
        Default,
        Right,
        Left,
        Both,
        RightInversed,
        LeftInversed,
        BothInversed,
        RightInversedLeft,
        LeftInversedRight,
    }
}
