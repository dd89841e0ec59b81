/*
 * Builds a TranslateTransform that centres an element on a canvas point, shifted up by half of an
 * extra height. It works one way, and unusable input leaves the target value unchanged.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Evvovik.Presentation.Imaging3D.Tools
{
    public class RenderTransformConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding.DoNothing keeps the current transform while any source is still unresolved.
            if (values.Any(value => value == DependencyProperty.UnsetValue))
            {
                return Binding.DoNothing;
            }

            // The inputs are expected in this order: the canvas point, the element to place, and
            // the extra height.
            if (!(values[0] is Point) || !(values[1] is FrameworkElement) || !(values[2] is double))
            {
                return Binding.DoNothing;
            }

            var canvasPosition = (Point)values[0];
            var uiElement = (FrameworkElement)values[1];
            var renderHeightOfIndicatorView = (double)values[2];
            
            // Uses the element's size from the last layout pass. For example, point (300,200),
            // element 100×80 and extra height 20 give X = 300 − 50 = 250 and Y = 200 − (80+20)/2 =
            // 150.
            var offsetX = canvasPosition.X - uiElement.ActualWidth / 2;
            var offsetY = canvasPosition.Y - (uiElement.ActualHeight + renderHeightOfIndicatorView) / 2;
            var result = new TranslateTransform
            {
                X = offsetX,
                Y = offsetY
            };

            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
