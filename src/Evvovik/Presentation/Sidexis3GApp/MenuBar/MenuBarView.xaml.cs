using System.Windows.Controls;
using VelnoLin.Infrastructure.Core.Assertions;
using Evvovik.Presentation.Sidexis3GApp.Contracts.MenuBar;

namespace Evvovik.Presentation.Sidexis3GApp.MenuBar
{
    /// <summary>
    /// Interaction logic for MenuBarView.xaml
    /// </summary>
    public partial class MenuBarView : UserControl, IMenuBarView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MenuBarView"/> class.
        /// </summary>
        public MenuBarView()
        {
            InitializeComponent();
        }
        #region IMenuBarView Members

        /// <summary>
        /// Gets or sets the view-model.
        /// </summary>
        /// <value>The view-model.</value>
        public IMenuBarViewModel ViewModel
        {
            // The getter returns null when the DataContext is unset or holds a different type,
            // since "as" yields null instead of throwing.
            get { return this.DataContext as IMenuBarViewModel; }
            set
            {
                // A null view-model is rejected before assignment, so the DataContext is only ever
                // replaced by a usable view-model here.
                Assertion.NotNull(value, () => value);
                DataContext = value;
            }
        }
        #endregion
    }
}
