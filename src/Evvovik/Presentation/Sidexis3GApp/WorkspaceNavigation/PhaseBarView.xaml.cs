/*
 * Code-behind for the phase bar view. It exposes its view model through DataContext and registers
 * an attached boolean IsChecked property, false by default, that any element can carry. It also
 * holds handlers for horizontal line-scroll commands, which expect the ScrollViewer as the command
 * parameter; without one the commands stay disabled and executing does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Evvovik.Presentation.Sidexis3GApp.Contracts.WorkspaceNavigation;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;

namespace Evvovik.Presentation.Sidexis3GApp.WorkspaceNavigation
{
    /// <summary>
    /// Interaction logic for PhaseBarView.xaml
    /// </summary>
    public partial class PhaseBarView : IPhaseBarView, IView<IPhaseBarViewModel>
    {
        public PhaseBarView()
        {
            InitializeComponent();
        }

        #region DependencyProperties  
        /// <summary>
        /// Attached DependencyProperty indicating whether an item is checked.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.RegisterAttached("IsChecked", typeof(bool), typeof(PhaseBarView), new PropertyMetadata(false));
        /// <summary>
        /// Gets the IsChecked value
        /// </summary>
        public static bool GetIsChecked(DependencyObject dependencyObject)
        {
            return (bool)dependencyObject.GetValue(IsCheckedProperty);
        }

        /// <summary>
        /// Sets the IsChecked value
        /// </summary>
        public static void SetIsChecked(DependencyObject dependencyObject, bool value)
        {
            dependencyObject.SetValue(IsCheckedProperty, value);
        }
        #endregion

        /// <summary>
        /// Implements the <see cref="IPhaseBarView.ViewModel"/> property
        /// </summary>
        public IPhaseBarViewModel ViewModel
        {
            // Returns null when DataContext is unset or holds an object of another type.
            get { return DataContext as IPhaseBarViewModel; }
            set
            {
                // Null is rejected, so the view model cannot be cleared through this property.
                Assertion.NotNull(value, () => value);
                DataContext = value;
            }
        }

        private void LineRightCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            ScrollViewer scrollViewer = e.Parameter as ScrollViewer;
            if (scrollViewer == null)
            {
                e.CanExecute = false;
            }
            else
            {
                // Enabled only while content extends past the viewport's right edge. For example,
                // with offset 100, viewport 300 and extent 500, 400 < 500 is true; at offset 200,
                // 500 < 500 is false, so the command disables at the right end.
                e.CanExecute = scrollViewer.HorizontalOffset + scrollViewer.ViewportWidth < scrollViewer.ExtentWidth;
            }
            // Stops this CanExecute query from routing on to handlers further up the tree, so this
            // result is final.
            e.ContinueRouting = false;
        }

        private void LineRightExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ScrollViewer scrollViewer = e.Parameter as ScrollViewer;
            if (scrollViewer != null)
            {
                scrollViewer.LineRight();
            }
        }

        private void LineLeftCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            ScrollViewer scrollViewer = e.Parameter as ScrollViewer;
            if (scrollViewer == null)
            {
                e.CanExecute = false;
            }
            else
            {
                // Disabled once scrolled fully left, at offset 0.
                e.CanExecute = scrollViewer.HorizontalOffset > 0;
            }
            e.ContinueRouting = false;
        }

        private void LineLeftExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ScrollViewer scrollViewer = e.Parameter as ScrollViewer;
            if (scrollViewer != null)
            {
                scrollViewer.LineLeft();
            }
        }
    }
}
