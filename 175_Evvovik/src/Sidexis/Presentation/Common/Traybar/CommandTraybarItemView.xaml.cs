using VelnoLin.Shell.Indication;
using Evvovik.Sidexis.Common.Resources.Properties;
using Evvovik.Sidexis.Presentation.Common.Contracts.Traybar;

namespace Evvovik.Sidexis.Presentation.Common.Traybar
{
    /// <summary>
    /// Interaction logic for CommandTraybarItemView.xaml
    /// </summary>
    public partial class CommandTraybarItemView : ICommandTraybarItemView
    {
        /// <summary>
        /// Takes no dependencies; the content comes entirely from the view model set as
        /// DataContext.
        /// </summary>
        public CommandTraybarItemView()
        {
            InitializeComponent();
        }

        public ICommandTraybarItemViewModel ViewModel
        {
            get { return DataContext as ICommandTraybarItemViewModel; }
            set { DataContext = value; }
        }
    }
}
