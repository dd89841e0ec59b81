/*
 * Loading indicator control with no behavior beyond loading its XAML.
 */
namespace Evvovik.Api.AppServices.CommonClientModule.WebView
{
  using System.Windows.Controls;

  public partial class LoadingView : UserControl
  {
    public LoadingView()
    {
      InitializeComponent();
    }
  }
}
