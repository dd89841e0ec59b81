/*
 * Exposes a filter view model as a bindable ViewModel dependency property with a null default.
 * Each change is routed through OnViewModelChanged.
 */
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Filter
{
    public partial class GenericFilterView : UserControl
    {
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(ViewFilterViewModel), typeof(GenericFilterView), new PropertyMetadata(null, delegate (DependencyObject s, DependencyPropertyChangedEventArgs e)
        {
            ((GenericFilterView)(object)s).OnViewModelChanged();
            return;
        }));
        public GenericFilterView()
        {
            // Required to initialize variables
            InitializeComponent();
        }

        /// <summary>
        /// Bindings set the dependency property directly, so this wrapper is only for code access.
        /// </summary>
        public ViewFilterViewModel ViewModel
        {
            get { return (ViewFilterViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        private void OnViewModelChanged()
        {
            
        }
    }
}
