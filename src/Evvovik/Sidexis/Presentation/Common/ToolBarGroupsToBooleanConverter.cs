/*
 * Multi-binding converter that answers true for every group of a toolbar item's grouped view
 * except the last one. It reads the group from values[0] and the toolbar item view model from
 * values[1].
 */
using System;
using System.Globalization;
using System.Windows.Data;
using VelnoLin.Shell.Widgets;
using VelnoLin.Tools.Extensions;

namespace Evvovik.Sidexis.Presentation.Common
{
    /// <summary>
    /// Converter for visibility control of the separator
    /// </summary>
    public class ToolBarGroupsToBooleanConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding.DoNothing leaves the target value unchanged until both bound values are
            // supplied.
            if (values == null || values.Length < 2)
                return Binding.DoNothing;

            var group = values[0] as CollectionViewGroup;
            var viewModel = values[1] as WidgetToolbarItemViewModel;
            if (viewModel == null || group == null)
                return false;

            // Example: with three groups, indexes 0 and 1 give true and index 2 gives false; a
            // single group always gives false.
            if (viewModel.ToolbarItemsView.Groups.Count > 1 &&
                viewModel.ToolbarItemsView.Groups.IndexOf(group) < viewModel.ToolbarItemsView.Groups.Count - 1)
                return true;

            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Two way binding not supported.");
        }
    }
}
