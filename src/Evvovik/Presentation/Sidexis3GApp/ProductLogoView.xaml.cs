/*
 * Product logo user control. The view model injected in its constructor becomes the DataContext,
 * and the ViewModel property rejects null on set.
 */
using System.Windows;
using VelnoLin.Infrastructure.Core.Assertions;
using Evvovik.Presentation.Sidexis3GApp.Contracts;
using UserControl = System.Windows.Controls.UserControl;

namespace Evvovik.Presentation.Sidexis3GApp
{
    /// <summary>
    /// Interaction logic for ProductLogoView.xaml
    /// </summary>
    public partial class ProductLogoView : UserControl, IProductLogoView
    {
        public ProductLogoView(IProductLogoViewModel viewModel)
        {
            InitializeComponent();

            ViewModel = viewModel;
        }


        public IProductLogoViewModel ViewModel
        {
            // Returns null when DataContext holds something other than an IProductLogoViewModel.
            get { return DataContext as IProductLogoViewModel; }
            set
            {
                Assertion.NotNull(value, () => value);
                DataContext = value;
            }
        }
    }
}
