namespace VelnoLin.Presentation.Common.InputEvents
{
    /// <summary>
    /// Whether a key went down or up.
    /// </summary>
    public enum KeyEventType
    {
        KeyDown,
        KeyUp
    }
}
