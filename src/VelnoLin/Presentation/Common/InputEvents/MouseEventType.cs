namespace VelnoLin.Presentation.Common.InputEvents
{
    /// <summary>
    /// What happened to the mouse.
    /// </summary>
    public enum MouseEventType
    {
        Move,
        Down,
        Up,
        Wheel,
        DoubleClick,
        Enter,
        Leave
    }
}
