/*
 * Shows a program view model and, once loaded, places the view model's embedded view into a
 * content presenter and then hides a grid. Interop show and hide requests are passed on to that
 * embedded view when it supports them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;
using Evvovik.Exposure.Client.ViewModels;

namespace Evvovik.Exposure.Client.Views
{
    // No IDisposalable must be implemented to prevent changes in the datacontext (viewmodel)
    public partial class ProgramView : IPreferredSettings, IInteropView
    {
        /// <summary>
        /// Kept separately because HandleLoaded reads EmbeddedView from it.
        /// </summary>
        private readonly ProgramViewModel _viewModel;

        public ProgramView(ProgramViewModel programViewModel)
        {
            _viewModel = programViewModel;
            DataContext = programViewModel;
            InitializeComponent();
        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            // The embedded view is read on Loaded, not in the constructor, so the view model's
            // value at load time is used.
            _preparedContentPresenter.Content = _viewModel.EmbeddedView;
            // Hiding the grid is queued at ApplicationIdle priority, so it runs only after the
            // pending layout and render work has been processed.
            Dispatcher.BeginInvoke(new Action(() => _grid.Visibility = Visibility.Hidden),DispatcherPriority.ApplicationIdle);
        }
        
        public string PreferredCategory() => "UiWorkspaceSelect_Exposure";
        /// <summary>
        /// Does nothing when the content is null or not an IInteropView.
        /// </summary>
        public void ViewInteropElements() => (_preparedContentPresenter.Content as IInteropView)?.ViewInteropElements();
        public void HideInteropElements() => (_preparedContentPresenter.Content as IInteropView)?.HideInteropElements();
    }
}
