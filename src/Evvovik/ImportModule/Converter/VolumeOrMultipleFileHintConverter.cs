/*
 * Turns a VolumeOrMultipleFileCapability value into a localized hint, inserting the selection
 * count from the DataContext of the ContentPresenter passed as the parameter.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using Evvovik.ImportModule.HelperTypes;

namespace Evvovik.ImportModule.Converter
{
    using Evvovik.ImportModule.Resources.Properties;

  public class VolumeOrMultipleFileHintConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value is VolumeOrMultipleFileCapability && parameter is ContentPresenter)
      {
        var selection = (VolumeOrMultipleFileCapability)value;
        // If that DataContext is not a VolumeOrMultipleFileSelectionViewModel, the count is null
        // and formats as empty text.
        var context = ((ContentPresenter) parameter).DataContext as VolumeOrMultipleFileSelectionViewModel;

        // The combined flag is tested first because value 6 would also pass the MultipleFiles and
        // Volume checks; likewise, value 3 yields the volume hint, not the abort one.
        if (selection.HasFlag(VolumeOrMultipleFileCapability.VolumeOrMultipleFiles))
        {
          return Resources.VolumeManyFilesHint;
        }
        if (selection.HasFlag(VolumeOrMultipleFileCapability.MultipleFiles))
        {
          return String.Format(Resources.ImportSelectionAsMultipleFilesHint, context?.SelectedItemsCount);
        }
        if (selection.HasFlag(VolumeOrMultipleFileCapability.Volume))
        {
          return String.Format(Resources.ImportSelectionAsVolumeHint, context?.SelectedItemsCount);
        }
        if (selection.HasFlag(VolumeOrMultipleFileCapability.AbortOnly))
        {
          return String.Format(Resources.ImportSelectionAbortHint, context?.SelectedItemsCount);
        }
        // Only 0 or unknown bits, such as 8, reach this line.
        return value.ToString();
      }

      return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
