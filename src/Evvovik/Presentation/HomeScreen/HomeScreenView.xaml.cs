using System.Windows;
using System.Windows.Controls;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.Extensions;
using Evvovik.Business.HomeScreen.Contracts;
using Evvovik.Presentation.HomeScreen.Contracts;

namespace Evvovik.Presentation.HomeScreen
{
    /// <summary>
    /// Interaction logic for HomeScreenView.xaml
    /// </summary>
    public partial class HomeScreenView : UserControl, IHomeScreenView
    {
        /// <summary>
        ///    Initializes a new instance of the <see cref="HomeScreenView" /> class.
        /// </summary>
        public HomeScreenView()
        {
            InitializeComponent();
        }

        /// <summary>
        ///   The view model assigned to this view.
        /// </summary>
        public IHomeScreenViewModel ViewModel
        {
            // Direct cast: throws InvalidCastException when DataContext, possibly inherited from a
            // parent element, holds another type; a null context returns null.
            get { return (IHomeScreenViewModel)DataContext; }
            set { DataContext = value; }
        }
    }
}
