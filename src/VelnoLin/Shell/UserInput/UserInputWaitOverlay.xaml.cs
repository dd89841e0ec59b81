using System.Windows.Controls;

namespace VelnoLin.Shell.UserInput
{
    /// <summary>
    /// Interaction logic for UserInputWaitOverlay.xaml
    /// </summary>
    public partial class UserInputWaitOverlay : UserControl
    {
        /// <summary>
        /// Wait overlay shown while user input is pending.
        /// </summary>
        public UserInputWaitOverlay()
        {
            InitializeComponent();
        }
    }
}
