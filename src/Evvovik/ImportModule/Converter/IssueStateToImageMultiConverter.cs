/*
 * Chooses an info icon, a warning icon or no image from two issue flag values, with the current
 * flags first and the initial flags second.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Evvovik.ImportModule.StateMachine;

namespace Evvovik.ImportModule.Converter
{
  public class IssueStateToImageMultiConverter : IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      // Anything other than exactly two ImportItemIssues values, including unset bindings, yields
      // no image.
      if(values==null || values.Length!=2 || values.Any(x=>!(x is ImportItemIssues)))
        return null;

      var currentIssues = (ImportItemIssues)values[0];
      var originalIssues = (ImportItemIssues)values[1];
      if (currentIssues == ImportItemIssues.NoIssue || currentIssues== ImportItemIssues.ShowDuplicateHint)
      {
        // Info appears only when the initial flags were non-zero, for example initial IsDuplicate
        // with current NoIssue.
        if (originalIssues == ImportItemIssues.NoIssue)
          return null;
        return new BitmapImage(new Uri("pack://application:,,,/Fenterix;component/Evvovik.ImportModule/Resources/Info.png"));
      }


      // Any other current flags, including ShowDuplicateHint combined with another bit, give the
      // warning icon.
      return new BitmapImage(new Uri("pack://application:,,,/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/Big/IconWarning.png"));
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
