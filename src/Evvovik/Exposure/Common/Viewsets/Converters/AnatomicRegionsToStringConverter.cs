using VelnoLin.Business.Model.AnatomicRegion;
using VelnoLin.Business.Model.Contracts;
using System;
using VelnoLin.Tools.Types;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Evvovik.Exposure.Common.Viewsets.Converters
{
    /// <summary>
    /// Converts a set of anatomic regions into a string.
    /// </summary>
    public class AnatomicRegionsToStringConverter : IMultiValueConverter
    {
        /// <summary>
        /// Converts source values to a value for the binding target.
        /// The data binding engine calls this method when it propagates the values
        /// from source bindings to the binding target.
        /// </summary>
        /// <param name="values">The array of values that the source bindings in the
        /// System.Windows.Data.MultiBinding produces. The value System.Windows.DependencyProperty.UnsetValue
        /// indicates that the source binding has no value to provide for conversion.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value.If the method returns null, the valid null value is used.
        /// A return value of System.Windows.DependencyProperty.UnsetValue indicates
        /// that the converter did not produce a value, and that the binding will use
        /// the System.Windows.Data.BindingBase.FallbackValue if it is available, or else
        /// it will use the default value. A return value of System.Windows.Data.Binding.DoNothing
        /// indicates that the binding does not transfer the value or use the System.Windows.Data.BindingBase.FallbackValue
        /// or the default value.
        /// </returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Only values[0] is read, and it must be an IEnumerable<IAnatomicRegion>. The
            // parameter must be a boxed bool, and it is the same flag that ConvertBack passes to
            // CreateFromString. UnsetValue or a missing parameter throws here.
            return AnatomicRegion.BuildAnatomicRegionString(
                ClassicRegionCollection.Build(((IEnumerable<IAnatomicRegion>)values[0]).Select(item => AnatomicRegion.EnumToClassicRegion(item.LogicalName))), 
                (bool) parameter);
        }

        /// <summary>
        /// Converts a binding target value to the source binding values.
        /// </summary>
        /// <param name="value">The value that the binding target produces.</param>
        /// <param name="targetTypes">The array of types to convert to.
        /// The array length indicates the number and types of values that are suggested
        /// for the method to return.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// An array of values that have been converted from the target value back
        /// to the source values.
        /// </returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // The query is lazy. Count() runs the deserialization and parsing once, and every
            // later enumeration of the returned sequence runs them again. The result order follows
            // the multibinding sources: the regions first, then their count.
            var regions = ClassicRegionCollection.SafeDeserialize((string)value).Select(item => AnatomicRegion.CreateFromString(item,(bool)parameter));
            return new object[] { regions, regions.Count()};  
        }
    }
}
