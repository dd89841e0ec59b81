using System.Windows;
using System.Windows.Controls;
using Evvovik.Presentation.Sidexis3GApp.Contracts.License;

namespace Evvovik.Presentation.Sidexis3GApp.License
{
    /// <summary>
    /// Interaction logic for RegNoLicenseView.xaml
    /// </summary>
    public partial class RegNoLicenseView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RegNoLicenseView"/> class.
        /// </summary>
        public RegNoLicenseView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the view-model.
        /// </summary>
        /// <value>The view-model.</value>
        public IRegNoLicenseViewModel ViewModel
        {
            get
            {
                // Yields null when the DataContext is empty or not an IRegNoLicenseViewModel.
                return this.DataContext as IRegNoLicenseViewModel;
            }
            set
            {
                // Unlike the menu bar view, null is accepted and clears the DataContext, unbinding
                // the title, text box and buttons.
                DataContext = value;

            }
        }
    }
}
