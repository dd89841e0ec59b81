namespace VelnoLin.Presentation.Common.InputEvents
{
    /// <summary>
    /// The mouse button of an event; None for moves and wheel turns without a pressed button.
    /// </summary>
    public enum MouseButtonType
    {
        None,
        Left,
        Mid,
        Right,
        X1,
        X2
    }
}
