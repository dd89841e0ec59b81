/*
 * Contract for a control that pairs an icon with its content, with settable icon size, brush,
 * source and docking side.
 */
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media;

namespace VelnoLin.Presentation.Controls.Contracts
{
    public interface IIconContentControl
    {
        Dock ContentPlacement { get; set; }

        double IconHeight { get; set; }
        double IconWidth { get; set; }
        Brush IconBrush { get; set; }

        /// <summary>
        /// ImageSourceConverter lets the icon source be given as a string, such as a path, in XAML.
        /// </summary>
        [TypeConverter(typeof(ImageSourceConverter))]
        ImageSource IconSource { get; set; }
    }
}
