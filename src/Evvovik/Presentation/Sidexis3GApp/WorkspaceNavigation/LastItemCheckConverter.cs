using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Evvovik.Presentation.Sidexis3GApp.WorkspaceNavigation
{
    /// <summary>
    /// A multi binding value converter which determines if the object within 
    /// a ItemsControls Items collection is the last item.
    /// </summary>
    public class LastItemCheckConverter : IMultiValueConverter
    {
        /// <summary>
        /// Converts source values to a value for the binding target. The data binding engine calls this method when it propagates the values from source bindings to the binding target.
        /// </summary>
        /// <param name="values">The array of values that the source bindings in the <see cref="T:System.Windows.Data.MultiBinding"/> produces. Value <see cref="F:System.Windows.DependencyProperty.UnsetValue"/> indicates that the source binding has no value to provide for conversion.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value.If the method returns null, the valid null value is used.A return value of <see cref="T:System.Windows.DependencyProperty"/>.<see cref="F:System.Windows.DependencyProperty.UnsetValue"/> indicates that the converter did not produce a value, and that the binding will use the <see cref="P:System.Windows.Data.BindingBase.FallbackValue"/> if it is available, or else will use the default value.A return value of <see cref="T:System.Windows.Data.Binding"/>.<see cref="F:System.Windows.Data.Binding.DoNothing"/> indicates that the binding does not transfer the value or use the <see cref="P:System.Windows.Data.BindingBase.FallbackValue"/> or the default value.</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // rendering time check
            if (values == null || values.Length < 2 || values.Any(value => value == DependencyProperty.UnsetValue))
            {
                // With DoNothing the target keeps its current value while the bindings are still
                // unresolved during layout, and no false result is forced.
                return Binding.DoNothing;
            }

            // values[0] must be the ItemsControl and values[1] the item to test, so the order of
            // the MultiBinding matters.
            var items = values[0] as ItemsControl;
            var itemToCheck = values[1];

            // Returns false for an empty list, a missing control or a null item.
            if (items == null || items.Items.Count < 1 || itemToCheck == null) 
            {
                return false;
            }

            // Uses reference equality on object, so an item that is equal but a different instance
            // counts as not last. For a list of 3 items it compares Items[2].
            return items.Items[items.Items.Count - 1] == itemToCheck;
        }

        /// <summary>
        /// Converts a binding target value to the source binding values.
        /// </summary>
        /// <param name="value">The value that the binding target produces.</param>
        /// <param name="targetTypes">The array of types to convert to. The array length indicates the number and types of values that are suggested for the method to return.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// An array of values that have been converted from the target value back to the source values.
        /// </returns>
        /// <exception cref="System.NotSupportedException"></exception>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // The converter only works one way, so it should be used only in OneWay bindings.
            throw new NotSupportedException("Convert back not supported");
        }
    }
}
