namespace VelnoLin.Presentation.Common.InputEvents
{
    /// <summary>
    /// What happened to the mouse. Interactors name the same event under more than one name; those
    /// names share its value.
    /// </summary>
    public enum MouseEventType
    {
        Move,
        Down,
        Up,
        Wheel,
        DoubleClick,
        Enter,
        Leave,
        Moved = Move,
        ButtonDown = Down,
        ButtonUp = Up,
        MouseMove = Move,
        MouseDown = Down,
        MouseUp = Up,
        MouseLeave = Leave,
        ScrollWheel = Wheel
    }
}
