using System;
using System.Globalization;
using System.Linq;
using System.Windows.Media;

namespace Evvovik.Presentation.VolumeAdjustment
{
    /// <summary>
    /// Turns a rotation angle in degrees and a translation (x, y) into the matrix that rotates first and then
    /// translates; values that are not numbers count as 0.
    /// </summary>
    public partial class RotationTranslationToMatrixConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var numbers = values.Select(v => v is double ? (double)v : 0.0).Concat(new[] { 0.0, 0.0, 0.0 }).ToArray();
            var matrix = Matrix.Identity;
            matrix.Rotate(numbers[0]);
            matrix.Translate(numbers[1], numbers[2]);
            return matrix;
        }
    }
}
