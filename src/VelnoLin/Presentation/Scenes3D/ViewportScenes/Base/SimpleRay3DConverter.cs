/*
 * Lets a WPF binding pass a ray between the local SimpleRay3D and the Evvovik.Quatato.Domain one,
 * building a new ray from Point and Direction in each direction.
 */
using VelnoLin.Tools.Types;
using System;
using System.Windows;
using System.Windows.Data;

namespace VelnoLin.Presentation.Scenes3D.ViewportScenes.Base;

public class SimpleRay3DConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
       // Null or unset input yields Binding.DoNothing, so the binding skips the update instead of
       // failing on the cast.
       if (value == null || value == DependencyProperty.UnsetValue) return Binding.DoNothing;
       
       var ray3D = (SimpleRay3D)value;
       return new Evvovik.Quatato.Domain.SimpleRay3D(ray3D.Point, ray3D.Direction);
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value == null || value == DependencyProperty.UnsetValue) return Binding.DoNothing;
        
        var ray3D = (Evvovik.Quatato.Domain.SimpleRay3D)value;
        return new SimpleRay3D(ray3D.Point, ray3D.Direction);
    }
}
