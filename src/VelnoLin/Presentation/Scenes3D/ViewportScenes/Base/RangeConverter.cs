/*
 * Converts a VelnoLin Range of doubles to the Evvovik Quatato Range and back in WPF bindings by
 * copying minimum and maximum. A null or unset value yields Binding.DoNothing, so the binding
 * leaves its target unchanged.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using VelnoLin.Tools.Types;

namespace VelnoLin.Presentation.Scenes3D.ViewportScenes.Base;

public class RangeConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == null || value == DependencyProperty.UnsetValue)
            return Binding.DoNothing;

        // Any other value type makes this direct cast throw an InvalidCastException.
        var range = (Range<double>) value;

        return Evvovik.Quatato.Utilities.Range.Of(range.Minimum, range.Maximum);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == null || value == DependencyProperty.UnsetValue)
            return Binding.DoNothing;

        var range = (Evvovik.Quatato.Utilities.Range<double>) value;
        return VelnoLin.Tools.Types.Range.Of(range.Minimum, range.Maximum);
    }
}
