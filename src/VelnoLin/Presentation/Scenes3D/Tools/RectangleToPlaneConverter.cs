/*
 * Binding converter between the application's OrientedRectangle and the engine's OrientedPlane.
 * Convert goes through the ToPlane extension. ConvertBack copies the plane's origin and two
 * directions into the engine's own OrientedRectangle type, not the application type that Convert
 * accepts.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Presentation.Scenes3D.Extensions;

namespace VelnoLin.Presentation.Scenes3D.Tools
{
    public class RectangleToPlaneConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or an unset source gives Binding.DoNothing, so the target keeps its value
            // instead of receiving null. Any other value that is not an OrientedRectangle throws
            // at the cast.
            if (value == null || value == System.Windows.DependencyProperty.UnsetValue)
                return Binding.DoNothing;
            return ToPlane((OrientedRectangle)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value == System.Windows.DependencyProperty.UnsetValue)
                return Binding.DoNothing;

            Evvovik.Quatato.Utilities.OrientedPlane planeval = (Evvovik.Quatato.Utilities.OrientedPlane)value;
            // Only the origin and the two direction vectors are set on the new rectangle.
            Evvovik.Quatato.Utilities.OrientedRectangle rect = new Evvovik.Quatato.Utilities.OrientedRectangle();
            rect.P = planeval.P;
            rect.U = planeval.DirU;
            rect.V = planeval.DirV;

            return rect;
        }

        private static Evvovik.Quatato.Utilities.OrientedPlane ToPlane(OrientedRectangle rect)
        {
            return rect.ToPlane();
        }
    }
}
