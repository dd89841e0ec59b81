namespace VelnoLin.Fundamentals.UI.Controls
{
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// The toggle button of the icon buttons; the icon is its content, as the styles of the
    /// derived views lay it out.
    /// </summary>
    public class IconToggleButton : ToggleButton
    {
    }
}
