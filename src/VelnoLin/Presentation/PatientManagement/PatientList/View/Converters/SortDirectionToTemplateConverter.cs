/*
 * Picks one of three DataTemplates by comparing the bound sort property name and sort direction
 * with the property name passed as the converter parameter. A match yields the ascending or
 * descending template. Any other case yields DefaultTemplate, including a mismatch or values of
 * the wrong type, such as unset values while bindings load.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace VelnoLin.Presentation.PatientManagement.PatientList.View.Converters
{
    public class SortDirectionToTemplateConverter : IMultiValueConverter
    {
        public DataTemplate DefaultTemplate
        {
            get { return _defaultTemplate; }
            set { _defaultTemplate = value; }
        }

        public DataTemplate AscendingTemplate
        {
            get { return _ascendingTemplate; }
            set { _ascendingTemplate = value; }
        }

        public DataTemplate DescendingTemplate
        {
            get { return _descendingTemplate; }
            set { _descendingTemplate = value; }
        }

        private DataTemplate _defaultTemplate;

        private DataTemplate _ascendingTemplate;

        private DataTemplate _descendingTemplate;

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Expects at least two bound values in this order: the sort property name, then the
            // direction.
            if (values[0] is string && values[1] is ListSortDirection)
            {
                var sortPropertyName = (string)values[0];
                var sortDirection = (ListSortDirection)values[1];
                // A parameter that is not a string throws here. A null parameter never equals the
                // non-null sort name.
                var templatePropertyName = (string)parameter;

                // This is an ordinal, case-sensitive comparison. For example, "LastName" matches
                // only "LastName", not "lastname".
                if (string.Equals(sortPropertyName, templatePropertyName))
                {
                    switch (sortDirection)
                    {
                        case ListSortDirection.Ascending:
                            return AscendingTemplate;

                        // Every direction other than Ascending, which in practice means
                        // Descending, selects the descending template.
                        default:
                            return DescendingTemplate;
                    }
                }
                else
                {
                    return DefaultTemplate;
                }
            }
            return DefaultTemplate;
        }

        public object[] ConvertBack(
            object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // This converter works one way only, so bindings that use it must not write back.
            throw new NotSupportedException();
        }
    }
}
