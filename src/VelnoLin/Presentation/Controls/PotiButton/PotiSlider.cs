using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VelnoLin.Presentation.Controls.PotiButton
{
    /// <summary>
    /// A slider shown as a poti: its value, range and steps are the slider's; it adds a text, an icon, whether
    /// the value is shown as a percentage, and the default value it starts at. Its knob look (drawn with
    /// <see cref="CircleSegment"/>) has no template here, so it shows as a plain slider.
    /// </summary>
    public class PotiSlider : Slider
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(nameof(Text), typeof(string), typeof(PotiSlider), new PropertyMetadata(null));

        public static readonly DependencyProperty IconBrushProperty =
            DependencyProperty.Register(nameof(IconBrush), typeof(Brush), typeof(PotiSlider), new PropertyMetadata(null));

        public static readonly DependencyProperty ShowPercentageProperty =
            DependencyProperty.Register(nameof(ShowPercentage), typeof(bool), typeof(PotiSlider), new PropertyMetadata(false));

        public static readonly DependencyProperty DefaultValueProperty =
            DependencyProperty.Register(nameof(DefaultValue), typeof(double), typeof(PotiSlider), new PropertyMetadata(0.0));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Brush IconBrush
        {
            get { return (Brush)GetValue(IconBrushProperty); }
            set { SetValue(IconBrushProperty, value); }
        }

        public bool ShowPercentage
        {
            get { return (bool)GetValue(ShowPercentageProperty); }
            set { SetValue(ShowPercentageProperty, value); }
        }

        public double DefaultValue
        {
            get { return (double)GetValue(DefaultValueProperty); }
            set { SetValue(DefaultValueProperty, value); }
        }
    }
}
