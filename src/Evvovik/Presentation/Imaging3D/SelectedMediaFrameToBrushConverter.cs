/*
 * Chooses a border brush for a media frame by comparing two bound frame view models: the one being
 * drawn and the selected one. When they match it returns BorderBrush, otherwise
 * NormalStateBorderBrush. Conversion works in one direction only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;

namespace Evvovik.Presentation.Imaging3D
{
    public class SelectedMediaFrameToBrushConverter : IMultiValueConverter
    {
        public Brush BorderBrush { get; set; }
        public Brush NormalStateBorderBrush { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The `as` casts turn anything that is not a frame view model into null.
            var sender = values[0] as IMediaFrameViewModel;
            var selected = values[1] as IMediaFrameViewModel;

            // UnsetValue makes the binding use its fallback value, or the property default, while
            // either frame is missing.
            if (sender == null || selected == null || values == DependencyProperty.UnsetValue)
            {
                return DependencyProperty.UnsetValue;
            }
            
            // Interface operands compare by reference here, so only the very same instance counts
            // as selected.
            if (sender == selected)
            {
                return BorderBrush;
            } 
            else
            {
                return NormalStateBorderBrush;
            }
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
