/*
 * Decides whether an issue message is shown: the converter parameter names the issue an element
 * stands for, and the bound value holds the item's current flags. Issue-specific elements follow
 * the precedence InvalidFileFormat, VolumeIn32BitContext, HasDifferentOriginalPatient,
 * IsDuplicate, IsThirdPartyVolume, and each is visible only if its flag is set and no earlier one
 * is. For any mix of the defined flags, exactly one of the six parameter cases yields Visible.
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
  public class IssueStateToVisibilityConverter : IValueConverter
  {
    /// <summary>
    /// Both value and parameter are unboxed straight to ImportItemIssues, so each must carry that
    /// enum type.
    /// </summary>
    public object Convert([CanBeNull] object value, Type targetType, object parameter, CultureInfo culture)
    {
      var issues = (ImportItemIssues) value;
      var param = (ImportItemIssues) parameter;

      switch (param)
      {
      // ShowDuplicateHint on its own counts as no issue here.
      case ImportItemIssues.NoIssue:
        switch (issues)
        {
        case ImportItemIssues.NoIssue:
        case ImportItemIssues.ShowDuplicateHint:
          return Visibility.Visible;
        default:
          return Visibility.Collapsed;
        }
      case ImportItemIssues.InvalidFileFormat:
        return issues.HasFlag(ImportItemIssues.InvalidFileFormat) ? Visibility.Visible : Visibility.Collapsed;
      case ImportItemIssues.VolumeIn32BitContext:
        return !issues.HasFlag(ImportItemIssues.InvalidFileFormat) && issues.HasFlag(ImportItemIssues.VolumeIn32BitContext)
          ? Visibility.Visible
          : Visibility.Collapsed;
      case ImportItemIssues.HasDifferentOriginalPatient:
        return !issues.HasFlag(ImportItemIssues.InvalidFileFormat) && !issues.HasFlag(ImportItemIssues.VolumeIn32BitContext) && issues.HasFlag(ImportItemIssues.HasDifferentOriginalPatient)
          ? Visibility.Visible
          : Visibility.Collapsed;
      case ImportItemIssues.IsDuplicate:
        // For example, flags 0x00C (HasDifferentOriginalPatient plus IsDuplicate) collapse the
        // duplicate element and show the different-patient one.
        return !issues.HasFlag(ImportItemIssues.InvalidFileFormat) && !issues.HasFlag(ImportItemIssues.VolumeIn32BitContext) && !issues.HasFlag(ImportItemIssues.HasDifferentOriginalPatient) && issues.HasFlag(ImportItemIssues.IsDuplicate)
          ? Visibility.Visible
          : Visibility.Collapsed;
      case ImportItemIssues.IsThirdPartyVolume:
        return !issues.HasFlag(ImportItemIssues.InvalidFileFormat) && !issues.HasFlag(ImportItemIssues.VolumeIn32BitContext) && !issues.HasFlag(ImportItemIssues.HasDifferentOriginalPatient) && !issues.HasFlag(ImportItemIssues.IsDuplicate) && issues.HasFlag(ImportItemIssues.IsThirdPartyVolume)
          ? Visibility.Visible
          : Visibility.Collapsed;
      // Other parameters, ShowDuplicateHint included, always collapse.
      default:
        return Visibility.Collapsed;
      }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
