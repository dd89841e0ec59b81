using Evvovik.Presentation.Reporting.Contracts;
using System.Windows.Controls;

namespace Evvovik.Presentation.Reporting
{
    /// <summary>
    /// Interaktionslogik für PrintMediaView.xaml
    /// </summary>
    public partial class PrintMediaView : UserControl, IPrintMediaView
    {
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="PrintMediaView"/> Klasse.
        /// </summary>
        public PrintMediaView()
        {
            InitializeComponent();
        }

        /// <inheritdoc />
        public IPrintMediaViewModel ViewModel
        {
            // Null when the DataContext is not an IPrintMediaViewModel.
            get { return DataContext as IPrintMediaViewModel; }
            // Setting the view model replaces the DataContext, so the view's bindings follow it.
            set { DataContext = value; }
        }
    }
}
