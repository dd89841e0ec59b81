/*
 * Picks the status icon for a media import row from its view model, combining whether the item is
 * marked for import with its current and initial issue flags. The bound value must be a
 * MediaImportItemViewModel, and every call builds a new BitmapImage.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Evvovik.ImportModule.MediaImport;
using Evvovik.ImportModule.StateMachine;

namespace Evvovik.ImportModule.Converter
{
  [ValueConversion(typeof(bool), typeof(BitmapSource))]
  public class ImportStateConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      var vm = (MediaImportItemViewModel) value;
      var import = vm.DoImport;
      var currentIssue = vm.CurrentImportItemIssues;
      var originalIssue = vm.InitialImportItemIssues;

      // A marked item keeps an import icon only while its current flags are empty or just
      // ShowDuplicateHint; any other current issue falls through to the not-importing icons.
      if (import)
      {
        if (originalIssue == ImportItemIssues.NoIssue && currentIssue==ImportItemIssues.NoIssue)
          return new BitmapImage(new Uri("pack://application:,,,/Fenterix;component/Evvovik.ImportModule/Resources/Import.png"));

        if(currentIssue==ImportItemIssues.NoIssue || currentIssue==ImportItemIssues.ShowDuplicateHint)
          return new BitmapImage(new Uri("pack://application:,,,/Fenterix;component/Evvovik.ImportModule/Resources/ImportWithInfo.png"));
      }

      // Both flags are empty here only when the item is not marked.
      if (originalIssue == ImportItemIssues.NoIssue && currentIssue == ImportItemIssues.NoIssue)
        return new BitmapImage(new Uri("pack://application:,,,/Fenterix;component/Evvovik.ImportModule/Resources/NoImport.png"));

      if (currentIssue.HasFlag(ImportItemIssues.InvalidFileFormat) || currentIssue.HasFlag(ImportItemIssues.VolumeIn32BitContext))
        return new BitmapImage(new Uri("pack://application:,,,/Fenterix;component/Evvovik.ImportModule/Resources/NotImportable.png"));

      if (currentIssue == ImportItemIssues.NoIssue || currentIssue == ImportItemIssues.ShowDuplicateHint)
        return new BitmapImage(new Uri("pack://application:,,,/Fenterix;component/Evvovik.ImportModule/Resources/NoImportWithInfo.png"));

      // For example, an item marked for import with current IsDuplicate (0x008) skips every branch
      // above and lands here.
      return new BitmapImage(new Uri("pack://application:,,,/Fenterix;component/Evvovik.ImportModule/Resources/NoImportWithWarning.png"));
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
