using System.Windows.Controls;
using System.Windows.Input;

namespace Evvovik.Presentation.HomeScreen
{
    /// <summary>
    /// The home screen's list of due reminders; a double click starts the reminder's program.
    /// </summary>
    public partial class ReminderQueue : UserControl
    {
        public ReminderQueue()
        {
            InitializeComponent();
        }

        private void ReminderListMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            (ReminderList.SelectedItem as ReminderViewModel)?.ExecuteExternalProgram();
        }
    }
}
