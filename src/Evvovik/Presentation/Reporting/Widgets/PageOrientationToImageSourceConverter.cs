using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using VelnoLin.Presentation.Printing.Contracts;

namespace Evvovik.Presentation.Reporting.Widgets
{
    /// <summary>
    ///     A converter to convert between <see cref="PageOrientation" /> and an <see cref="ImageSource" />.
    /// </summary>
    public class PageOrientationToImageSourceConverter : FrameworkElement, IValueConverter
    {
        /// <summary>
        ///     Identifies the <see cref="AutoImageSource" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoImageSourceProperty =
            DependencyProperty.Register("AutoImageSource", typeof(ImageSource), typeof(PageOrientationToImageSourceConverter), new PropertyMetadata(null));

        /// <summary>
        ///     Gets or sets the auto image source.
        /// </summary>
        /// <value> The auto image source. </value>
        public ImageSource AutoImageSource
        {
            // Image sources are dependency properties, so they can be bound or set as resources in
            // XAML; the converter derives from FrameworkElement to have them.
            get { return (ImageSource) GetValue(AutoImageSourceProperty); }
            set { SetValue(AutoImageSourceProperty, value); }
        }

        /// <summary>
        ///     Identifies the <see cref="LandScapeImageSource" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty LandScapeImageSourceProperty =
            DependencyProperty.Register("LandScapeImageSource", typeof(ImageSource), typeof(PageOrientationToImageSourceConverter), new PropertyMetadata(null));

        /// <summary>
        ///     Gets or sets the landscape image source.
        /// </summary>
        /// <value> The landscape image source. </value>
        public ImageSource LandScapeImageSource
        {
            get { return (ImageSource) GetValue(LandScapeImageSourceProperty); }
            set { SetValue(LandScapeImageSourceProperty, value); }
        }

        /// <summary>
        ///     Identifies the <see cref="PortraitImageSource" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty PortraitImageSourceProperty =
            DependencyProperty.Register("PortraitImageSource", typeof(ImageSource), typeof(PageOrientationToImageSourceConverter), new PropertyMetadata(null));

        /// <summary>
        ///     Gets or sets the portrait image source.
        /// </summary>
        /// <value> The portrait image source. </value>
        public ImageSource PortraitImageSource
        {
            get { return (ImageSource) GetValue(PortraitImageSourceProperty); }
            set { SetValue(PortraitImageSourceProperty, value); }
        }

        #region IValueConverter Members

        /// <summary>
        ///     Converts a value.
        /// </summary>
        /// <returns>
        ///     A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">
        ///     The value produced by the binding source.
        /// </param>
        /// <param name="targetType">
        ///     The type of the binding target property.
        /// </param>
        /// <param name="parameter">
        ///     The converter parameter to use.
        /// </param>
        /// <param name="culture">
        ///     The culture to use in the converter.
        /// </param>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null, unset or non-PageOrientation input returns Binding.DoNothing, which leaves the
            // target's current image unchanged instead of clearing it.
            if ((value == null) || (value == DependencyProperty.UnsetValue) || (!(value is PageOrientation)))
            {
                return Binding.DoNothing;
            }

            // Each orientation maps to the image set on this element; a source that was never set
            // yields null, which the binding applies as no image.
            switch ((PageOrientation)value)
            {
                case PageOrientation.Auto:
                    return AutoImageSource;

                case PageOrientation.Landscape:
                    return LandScapeImageSource;

                case PageOrientation.Portrait:
                    return PortraitImageSource;

                // Any value outside the three named orientations falls back to the Auto image.
                default:
                    return AutoImageSource;
            }
        }

        /// <summary>
        ///     Converts a value.
        /// </summary>
        /// <returns>
        ///     A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">
        ///     The value that is produced by the binding target.
        /// </param>
        /// <param name="targetType">
        ///     The type to convert to.
        /// </param>
        /// <param name="parameter">
        ///     The converter parameter to use.
        /// </param>
        /// <param name="culture">
        ///     The culture to use in the converter.
        /// </param>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: a TwoWay or OneWayToSource binding that uses this converter throws
            // here.
            throw new NotImplementedException();
        }

        #endregion
    }
}
