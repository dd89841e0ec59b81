using System.Windows.Controls;

namespace Evvovik.Presentation.HomeScreen
{
    /// <summary>
    /// The date picker of the reminder configuration.
    /// </summary>
    public class ReminderDatePicker : DatePicker
    {
    }
}
