/*
 * Code-behind for a loading indicator; it only loads its XAML layout and holds no logic.
 */
using System.Windows.Controls;

namespace Evvovik.Api.AppServices.V5.Internal.ClientModule.WebView
{
    /// <summary>
    /// Interaction logic for LoadingView.xaml
    /// </summary>
    public partial class LoadingView : UserControl
    {
        public LoadingView()
        {
            InitializeComponent();
        }
    }
}
