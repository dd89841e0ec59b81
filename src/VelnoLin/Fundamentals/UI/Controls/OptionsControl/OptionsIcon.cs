namespace VelnoLin.Fundamentals.UI.Controls.OptionsControl
{
    /// <summary>
    /// The icon an options dialog or a user message shows beside its text.
    /// </summary>
    public enum OptionsIcon
    {
        None,
        Information,
        Question,
        Warning
    }
}
