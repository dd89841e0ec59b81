/*
 * Code-behind for a viewset list that passes mouse press, move and release on each item to the
 * view model's StartMove, Move and StopMove, along with the item container and its item view
 * model.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Evvovik.Exposure.Common.Viewsets.Interfaces;

namespace Evvovik.Exposure.Common.Viewsets
{
    /// <summary>
    /// Interaction logic for ViewsetView.xaml
    /// </summary>
    public partial class ViewsetView : UserControl
    {
        public IRenderingViewModel ViewModel
        {
            // This is null when the DataContext is not a rendering view model, and the handlers
            // below then do nothing.
            get => DataContext as IRenderingViewModel;
            set => DataContext = value;
        }

        public ViewsetView()
        {
            InitializeComponent();
        }

        private void HandleItemMouseMove(object sender, MouseEventArgs e)
        {
            ViewModel?.Move((ListBoxItem)sender, (IRenderingItemViewModel)((ListBoxItem)sender).DataContext, e);
        }
        
        private void HandleItemMouseUp(object sender, MouseButtonEventArgs e)
        {
            ViewModel?.StopMove((ListBoxItem)sender, (IRenderingItemViewModel)((ListBoxItem)sender).DataContext, e);
        }

        private void HandleItemPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // With Ctrl held, the preview event is marked handled, so the ListBox does not get the
            // bubbling mouse-down. StartMove is still called either way.
            e.Handled = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            ViewModel?.StartMove((ListBoxItem)sender, (IRenderingItemViewModel)((ListBoxItem)sender).DataContext, e);
        }
    }
}
