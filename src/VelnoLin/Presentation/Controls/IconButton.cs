using System.Windows;
using System.Windows.Controls;

namespace VelnoLin.Presentation.Controls
{
    /// <summary>
    /// The button of the product's dialogs and tool bars; its content is the icon or text that its
    /// style lays out.
    /// </summary>
    public class IconButton : Button
    {
        static IconButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IconButton), new FrameworkPropertyMetadata(typeof(IconButton)));
        }
    }
}
