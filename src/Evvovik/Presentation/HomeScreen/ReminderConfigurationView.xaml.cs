using System.Windows.Controls;
using System.Windows.Data;
using Evvovik.Business.HomeScreen;
using VelnoLin.Presentation.Common;
using VelnoLin.Tools.Extensions;
using Evvovik.Presentation.HomeScreen.Contracts;

namespace Evvovik.Presentation.HomeScreen
{
    /// <summary>
    /// Interaction logic for ReminderConfigurationView.xaml
    /// </summary>
    public partial class ReminderConfigurationView : UserControl, IReminderConfigurationView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReminderConfigurationView"/> class.
        /// </summary>
        public ReminderConfigurationView()
        {
            InitializeComponent();
        }

        /// <summary>
        ///   The view model assigned to this view.
        /// </summary>
        public IReminderConfigurationViewModel ViewModel
        {
            // Returns null rather than throwing when DataContext, possibly inherited from a parent
            // element, is not an IReminderConfigurationViewModel, so callers must check for null.
            get { return DataContext as IReminderConfigurationViewModel; }
            set { DataContext = value; }
        }

        /// <summary>
        /// An edit of the selected reminder marks the page modified, so that the settings save it.
        /// </summary>
        private void OnEdited(object sender, DataTransferEventArgs e)
        {
            ((ReminderConfigurationModel)ViewModel.Model).Content.IsModified = true;
        }
    }
}
