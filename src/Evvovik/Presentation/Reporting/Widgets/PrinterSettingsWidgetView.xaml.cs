using System.Windows.Controls;
using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.Presentation.Reporting.Widgets
{
    /// <summary>
    ///     The printer settings widget view.
    /// </summary>
    public partial class PrinterSettingsWidgetView : UserControl, IWidgetView
    {
        /// <summary>
        ///     Constructor.
        /// </summary>
        public PrinterSettingsWidgetView()
        {
            InitializeComponent();
        }

        #region IWidgetView Members

        /// <summary>
        ///     Gets or sets the view model.
        /// </summary>
        public IWidgetViewModel ViewModel
        {
            // The view model is stored as the DataContext, so bindings in the view resolve against
            // it, and reading it back casts whatever DataContext currently holds.
            get { return (IWidgetViewModel)DataContext; }
            set { DataContext = value; }
        }

        #endregion
    }
}
