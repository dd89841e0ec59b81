/*
 * Code-behind for a view with no behavior beyond loading its XAML.
 */
namespace Evvovik.Api.AppServices.V3.Internal.ClientModule.WebView
{
    using System.Windows.Controls;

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
