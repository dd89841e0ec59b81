/*
 * Keeps keyboard focus on this workspace and ties its view model's model back to the view. Focus
 * is taken once registration finishes, deferred to Loaded priority, and again on any mouse press
 * inside the control. Assigning ViewModel makes it the binding data context and resets the
 * property listener. It then watches the new view model's Model property, so each model that
 * appears gets an AssociatedView pointing back at this view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Rendering;
using VelnoLin.Presentation.Controls;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged;
using Evvovik.Business.Imaging3D.Contracts;
using Evvovik.Presentation.Imaging3D.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;

namespace Evvovik.Presentation.Imaging3D
{
    /// <summary>
    /// Interaction logic for Imaging3DWorkspaceView.xaml
    /// </summary>
    public partial class Imaging3DWorkspaceView : ContentControl, IImaging3DWorkspaceView, IRegistrationAware
    {
        /// <summary>
        /// Created once and reused for every view model swap; the setter clears it before
        /// reattaching.
        /// </summary>
        private readonly NotifyPropertyChangedListener _viewModelChangedListener;

        private IImaging3DWorkspaceViewModel _viewModel;

        public Imaging3DWorkspaceView()
        {
            InitializeComponent();

            PreviewMouseDown += OnPreviewMouseDown;

            _viewModelChangedListener = new NotifyPropertyChangedListener();
        }

        public IImaging3DWorkspaceViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }

            set
            {
                _viewModel = value;
                DataContext = value;
                // Clearing first stops a replaced view model's Model changes from still tagging
                // its models with this view.
                _viewModelChangedListener.DetachAll();
                if (ViewModel != null)
                {
                    _viewModelChangedListener.Attach(ViewModel, vm => vm.Model, OnModelChanged);
                }
            }
        }

        public void OnRegistered()
        {
            // Dispatcher.CurrentDispatcher belongs to the calling thread; queuing at Loaded
            // priority runs Focus after pending layout and load work rather than in the middle of
            // registration.
            Dispatcher.CurrentDispatcher.BeginInvoke((Action) (() => Focus()), DispatcherPriority.Loaded);
        }

        public void OnUnregistered(bool saveConfiguration)
        {
        }

        public void SetKeyboardFocus()
        {
            Focus();
        }

        private void OnModelChanged()
        {
            // Skips tagging when the view model or its model has been cleared.
            if (ViewModel != null && ViewModel.Model != null)
            {
                ViewModel.Model.Mixin().Set(new AssociatedView(this));
            }
        }

        /// <summary>
        /// Hooked to the tunnelling preview event, so the workspace takes focus before child
        /// controls see the press, even if they mark it handled.
        /// </summary>
        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs args)
        {
            Focus();
        }
    }
}
