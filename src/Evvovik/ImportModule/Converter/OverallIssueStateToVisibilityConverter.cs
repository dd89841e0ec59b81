/*
 * Shows the bound element only when the issue value is exactly NoIssue, and collapses it for any
 * set flag.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Evvovik.ImportModule.StateMachine;
using Evvovik.Sidexis.Business.Common.Contracts.Annotations;

namespace Evvovik.ImportModule.Converter
{
  [ValueConversion(typeof(ImportItemIssues), typeof(Visibility))]
  public class OverallIssueStateToVisibilityConverter : IValueConverter
  {
    public object Convert([CanBeNull] object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Null or a value of another type throws on this cast; the converter parameter is not used.
      var issues = (ImportItemIssues) value;
      // Unlike the per-row converter, the duplicate hint alone already hides this element.
      return issues == ImportItemIssues.NoIssue ? Visibility.Visible : Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // The converter is one-way, so any binding that writes back throws here.
      throw new NotImplementedException();
    }
  }
}
