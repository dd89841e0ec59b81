/*
 * Shows the company logo as a WPF user control. The constructor makes the injected logo view model
 * the DataContext. When the Logo element loads, its image is set from a pack URI. A click whose
 * original source is a hyperlink passes that link's NavigateUri to Process.Start.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using VelnoLin.Infrastructure.Core.Assertions;
using Evvovik.Presentation.Sidexis3GApp.Contracts;
using UserControl = System.Windows.Controls.UserControl;

namespace Evvovik.Presentation.Sidexis3GApp
{
    /// <summary>
    /// Interaction logic for CompanyLogoView.xaml
    /// </summary>
    public partial class CompanyLogoView : UserControl, ICompanyLogoView
    {
        public CompanyLogoView(ICompanyLogoViewModel viewModel)
        {
            InitializeComponent();

            // Assigning through the ViewModel setter means a null view model fails the assertion
            // during construction.
            ViewModel = viewModel;
        }


        public ICompanyLogoViewModel ViewModel
        {
            // The view model is read back from DataContext by cast, so the getter returns null if
            // DataContext holds some other type.
            get { return DataContext as ICompanyLogoViewModel; }
            set
            {
                Assertion.NotNull(value, () => value);
                DataContext = value;
            }
        }

        private void OnLogoClick(object sender, RoutedEventArgs e)
        {             
            // The event may come from an element that is not a Hyperlink; in that case nothing
            // happens.
            Hyperlink linkLogo = e.OriginalSource as Hyperlink;
            if (linkLogo != null)
            {
                Process.Start(linkLogo.NavigateUri.ToString());
            }
        }
        private void Logo_Loaded(object sender, RoutedEventArgs e)
        {
            // The logo is loaded by pack URI from the library, which has to hold it under this
            // path.
            Logo.Source = new BitmapImage(new System.Uri(@"pack://application:,,,/Fenterix;component/Evvovik.Sidexis3GApp.Resources/Images/EvvovikLogoBottom.png"));
        }
    }
}
