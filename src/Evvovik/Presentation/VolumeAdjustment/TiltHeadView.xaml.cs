/*
 * Shows the tilt-head views with a progress indicator on each of two ceph presenters. The
 * indicators appear when a rotation interaction starts or when the view model's
 * IsAdjustmentInProgress becomes true. Each one is hidden when its own presenter reports finished
 * rendering while no adjustment is running. The view follows DataContext changes to move its
 * PropertyChanged subscription to the new view model.
 */
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Debugging;
using VelnoLin.Tools.Types;
using Evvovik.Presentation.VolumeAdjustment.Contracts;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.Presentation.VolumeAdjustment
{
    /// <summary>
    /// Interaktionslogik für TiltHeadView.xaml
    /// </summary>
    public partial class TiltHeadView : UserControl, ITiltHeadView
    {
        private ITiltHeadViewModel _viewModel;

        #region Ctor

        /// <summary>
        /// Creates a new instance of type <see cref="TiltHeadView"/>.
        /// </summary>
        public TiltHeadView()
        {
            InitializeComponent();
            CephApPresenter.FinishedRendering += (sender,args)=> OnCephFinishRendering(CephApProcessIndicator);
            CephLaPresenter.FinishedRendering += (sender,args) => OnCephFinishRendering(CephLaProcessIndicator);
            // Unsubscribes from the old view model before subscribing to the new one, so a
            // replaced view model no longer drives the indicators. Both casts require the
            // DataContext to be an ITiltHeadViewModel that derives from NotifyPropertyChangedBase.
            DataContextChanged += (sender,args)=>
            {
                if (ViewModel != null)
                {
                    ((NotifyPropertyChangedBase)ViewModel).PropertyChanged -= OnViewModelPropertyChanged;
                }
                // Setting ViewModel assigns DataContext the value it already holds, so this does
                // not raise DataContextChanged again.
                ViewModel = (ITiltHeadViewModel)args.NewValue;
                if (ViewModel != null)
                {
                    ((NotifyPropertyChangedBase)ViewModel).PropertyChanged += OnViewModelPropertyChanged;
                }
            };
        }


        #endregion

        private void OnCephFinishRendering(UIElement processIndicator)
        {
            // While an adjustment is running, the indicator stays visible even though rendering
            // finished, and waits for a later render.
            if (ViewModel.IsAdjustmentInProgress==false)
                processIndicator.Visibility = Visibility.Hidden;
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ViewModel.IsAdjustmentInProgress)
            {
                if (e.PropertyName == ViewModel.GetPropertyName(x => x.IsAdjustmentInProgress))
                {
                    CephApProcessIndicator.Visibility = Visibility.Visible;
                    CephLaProcessIndicator.Visibility = Visibility.Visible;
                }
            }
        }

        #region Properties

        /// <summary>
        /// Gets or Sets the ViewModel.
        /// </summary>
        public ITiltHeadViewModel ViewModel
        {
            get { return _viewModel; }
            set
            {
                _viewModel = value;
                DataContext = _viewModel;
            }
        }

        #endregion

        private void RotationControl_OnInteractionFinished()
        {
            // Indicators are not hidden here; each disappears when its presenter next finishes
            // rendering.
            ViewModel.IsAdjustmentInProgress = false;
        }

        private void RotationControl_OnInteractionStarted()
        {
            ViewModel.IsAdjustmentInProgress = true;
            CephApProcessIndicator.Visibility = Visibility.Visible;
            CephLaProcessIndicator.Visibility = Visibility.Visible;
        }
    }
}
