using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using VelnoLin.Fundamentals.UI.Controls;
using VelnoLin.Presentation.Controls;
using VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel;
using VelnoLin.Presentation.PatientManagement.PatientList.View.Automation;
using VelnoLin.Presentation.PatientManagement.PatientList.ViewModel;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools;
using VelnoLin.Tools.Virtualization;

namespace VelnoLin.Presentation.PatientManagement.PatientList.View
{
    
    /// <summary>
    /// Interaktionslogik für PatientList.xaml.
    /// </summary>
    public partial class PatientList : UserControl
    {
        #region Static fields

        /// <summary>
        /// Resource key under which the context menu of a list view item is saved in the application resources.
        /// </summary>
        public const string LIST_VIEW_ITEM_CONTEXT_MENU_RESOURCE_KEY = "LIST_VIEW_ITEM_CONTEXT_MENU_RESOURCE_KEY";
        
        /// <summary>
        /// Unique identifier of the <see cref="SelectedPatient"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedPatientProperty =
            DependencyProperty.Register("SelectedPatient", typeof(IPatientModel), typeof(PatientList), new FrameworkPropertyMetadata(default(IPatientModel), FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Unique identifier of the <see cref="PatientConfirmedCommand"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PatientConfirmedCommandProperty =
            DependencyProperty.Register("PatientConfirmedCommand", typeof(ICommand), typeof(PatientList), new FrameworkPropertyMetadata(default(ICommand)));

        /// <summary>
        /// Unique identifier of the <see cref="ViewModel"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(PatientListViewModel), typeof(PatientList), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Unique identifier of the <see cref="SearchGhostText"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SearchGhostTextProperty =
            DependencyProperty.Register("SearchGhostText", typeof(string), typeof(PatientList), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        #endregion Static fields



        #region Member fields

        /// <summary>
        /// Set only while a new view model is being wired up; while it is true, changes to
        /// SelectedPatient are ignored.
        /// </summary>
        private bool _isInitializing;
        private PatientListViewModel? _viewModel;
        private ObservableVirtualizingStackPanel? _panel;
        private PatientListAdorner? _adorner;

        private ListViewItem? _lastItemMouseDown;
        private ListViewItem? _currentItemMouseDown;
        /// <summary>
        /// Created in the constructor before InitializeComponent, so it already exists when any
        /// handler from the markup runs.
        /// </summary>
        private readonly Stopwatch _keyRepetitionRetardationWatch;

        #endregion Member fields



        #region Properties

        /// <summary>
        /// Get or set the the currently selected patient.
        /// </summary>
        public IPatientModel? SelectedPatient
        {
            get => (IPatientModel?) this.GetValue(SelectedPatientProperty);

            set => this.SetValue(SelectedPatientProperty, value);
        }
       
        /// <summary>
        /// The view model of this list.
        /// </summary>
        public PatientListViewModel? ViewModel
        {
            get => (PatientListViewModel?) this.GetValue(ViewModelProperty);

            set => this.SetValue(ViewModelProperty, value);
        }

        internal ListView ListView => this.lvwListView;

        internal SearchTextBox SearchTextBox => this.tbxSearchText;

        #endregion Properties



        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public PatientList()
        {
            _keyRepetitionRetardationWatch = new Stopwatch();

            InitializeComponent();

            // Visibility changes are handled in an async void handler, so an exception it throws
            // is not passed back to WPF.
            this.IsVisibleChanged += OnIsVisibleChangedAsync;
        }

        #endregion Constructors



        #region Public methods

        /// <summary>
        /// Reload the list and optionally keep the scroll position.
        /// </summary>
        /// <param name="background">If true, the content will be reloaded, but the currently visible content won't be changed: The VirtualStatus of the list will change, but the items will remain.</param>
        /// <param name="clearCache">If false is passed, the content of the previously loaded collection will not be cleared, all cache retrieval will be skipped.</param>
        /// <param name="desiredScrollBehaviour">Optionally override the scroll behaviour with which the patient list is refreshed.</param>
        /// <param name="cancellationToken">A cancellation token.</param>
        public Task RefreshAsync(bool background = false, bool clearCache = true, ScrollBehaviour desiredScrollBehaviour = ScrollBehaviour.Undefined, CancellationToken cancellationToken = new CancellationToken()) => this.ViewModel!.RefreshAsync(background, clearCache, desiredScrollBehaviour, cancellationToken);

        /// <summary>
        /// Select a patient programmatically.
        /// </summary>
        /// <param name="patient">The patient to select.</param>
        /// <param name="force"><code>True</code> if it should be forced that also deselect and select the patient again if that patient is already selected.</param>
        /// <param name="scrollToSelection"><code>True</code> if it should be scrolled to the selected item, else <code>False</code>. Note that this cannot always be changed.</param>
        /// <param name="cancellationToken">A cancellation token.</param>
        public Task<bool> SelectPatientAsync(IPatientModel patient, bool force = false, bool scrollToSelection = false, CancellationToken cancellationToken = new CancellationToken()) => this.ViewModel!.SelectPatientAsync(patient, force, scrollToSelection, cancellationToken);

        /// <summary>
        /// Select a patient programmatically.
        /// </summary>
        /// <param name="index">Index of the patient that we wish to select.</param>
        /// <param name="scrollToSelection"><code>True</code> if it should be scrolled to the selected item, else <code>False</code>. Note that this cannot always be changed.</param>
        /// <param name="cancellationToken">A cancellation token.</param>
        public Task SelectPatientAsync(int index, bool scrollToSelection = false, CancellationToken cancellationToken = new CancellationToken()) => this.ViewModel!.SelectPatientAsync(index, force: default, scrollToSelection, cancellationToken);

        /// <summary>
        /// Scroll the view to the very first item in the list.
        /// </summary>
        public Task ScrollToTopAsync(CancellationToken cancellationToken = new CancellationToken()) => this.ViewModel!.ScrollToTopAsync(cancellationToken);

        /// <summary>
        /// Bring the currently selected item into view.
        /// </summary>
        /// <param name="cancellationToken">A cancellation token.</param>
        public Task ScrollToSelectionAsync(CancellationToken cancellationToken = new CancellationToken()) => this.ViewModel!.ScrollToSelectionAsync(cancellationToken);

        /// <summary>
        /// Try to focus a specific view, e.g. the list view, the search view or the attending doctor.
        /// </summary>
        /// <param name="focusBehaviour">Focus behaviour how to handle the focus.</param>
        /// <param name="cancellationToken">A cancellation token.</param>
        public Task<bool> ApplyFocusAsync(FocusBehaviour focusBehaviour, CancellationToken cancellationToken = new CancellationToken())
        {
            // Focus changes must run on the UI thread; the returned task completes with false for
            // any unknown focus behaviour.
            return this.Dispatcher
                .InvokeAsync(
                    delegate
                    {
                        switch (focusBehaviour)
                        {
                            case FocusBehaviour.FocusOnList:
                            {
                                // This will also set the focus to the containing parent container
                                return this.FocusListView();
                            }

                            case FocusBehaviour.FocusOnSearchbox:
                            {
                                return this.FocusSearchBox();
                            }

                            case FocusBehaviour.FocusOnParentContainer:
                            {
                                return this.FocusParent();
                            }

                            default: return false;
                        }
                    }).Task;
        }

        #endregion Public methods


        
        #region Overrides of FrameworkElement

        /// <inheritdoc />
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs eventArgs)
        {
            base.OnPropertyChanged(eventArgs);

            if (eventArgs.Property == SelectedPatientProperty)
            {
                // The async void handler is not awaited, so property change processing continues
                // before any of its work completes, and an exception thrown inside it is not
                // returned to this caller.
                this.OnSelectedPatientChangedAsync((IPatientModel?) eventArgs.NewValue, (IPatientModel?) eventArgs.OldValue);
                
                return;
            }
            
            if (eventArgs.Property == ViewModelProperty)
            {
                var oldViewModel = (PatientListViewModel?) eventArgs.OldValue;
                var newViewModel = (PatientListViewModel?) eventArgs.NewValue;

                if (oldViewModel is { })
                {
                    // Detach focus callback and weak handlers first so the old view model can no
                    // longer drive focus or selection in this control.
                    oldViewModel.ApplyFocusAsync = null;

                    // Weak event managers are used, so a view model that outlives the control does
                    // not keep it alive; each add must be paired with a remove on the same
                    // property name.
                    PropertyChangedEventManager.RemoveHandler(oldViewModel, this.OnViewModelSelectedPatientPropertyChangedAsync, nameof(oldViewModel.SelectedPatient));
                    PropertyChangedEventManager.RemoveHandler(oldViewModel, this.OnViewModelViewportOffsetPropertyChangedAsync, nameof(oldViewModel.ViewportOffset));

                    // Dispose of the previous view model
                    if (this.IsLoaded)
                    {
                        oldViewModel.Dispose();
                    }
                }

                this._viewModel = newViewModel;
                
                // The list binds to the virtualized collection of the view model; a null view
                // model empties the list and also clears the selected patient below.
                this.lvwListView.ItemsSource = newViewModel?.VirtualizedCollection;

                if (newViewModel is null)
                {
                    this.SelectedPatient = null;
                    return;
                }

                // Raised before the handlers are attached and cleared in finally, so a failure
                // during wiring cannot leave selection handling switched off.
                this._isInitializing = true;

                try
                {
                    newViewModel.ApplyFocusAsync = this.ApplyFocusAsync;
                    
                    if (this._panel is { })
                    {
                        this._panel.ViewModel = this._viewModel;
                    }

                    PropertyChangedEventManager.AddHandler(newViewModel, this.OnViewModelSelectedPatientPropertyChangedAsync, nameof(newViewModel.SelectedPatient));
                    PropertyChangedEventManager.AddHandler(newViewModel, this.OnViewModelViewportOffsetPropertyChangedAsync, nameof(newViewModel.ViewportOffset));
                }
                finally
                {
                    this._isInitializing = false;
                }

                // Done after the flag is cleared so the change handler runs and the panel offset
                // is refreshed for the selection taken over from the new view model.
                this.SelectedPatient = (IPatientModel?) newViewModel.SelectedPatient;
            }
        }

        #endregion

        #region Overrides of UIElement

        /// <inheritdoc />
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new PatientListAutomationPeer(this);
        }

        #endregion
        
        #region Event handlers

        /// <summary>
        /// Event handler that handles the change of the selection.
        /// </summary>
        /// <param name="newPatient">The new seleted patient.</param>
        /// <param name="oldPatient">The old selected patient. Might be stale.</param>
        private async void OnSelectedPatientChangedAsync(IPatientModel? newPatient, IPatientModel? oldPatient)
        {
            // While a new view model is being wired up, selection changes are ignored; the
            // selected patient is copied from the new view model only after the try/finally block
            // has reset this flag.
            if (this._isInitializing)
            {
                return;
            }

            // Bind the property, which will push it to the view model. Note that this seemingly useless line of code
            // makes sure that the selected patient is updated in the view model even if it is set programmatically.
            this.SelectedPatient = newPatient;

            if (this._panel is null)
            {
                return;
            }
            
            // Only reached once a panel exists, so the view model is assumed non-null here; the
            // saved offset is what the view model holds, not the panel's current scroll position.
            var vp = this._viewModel!.ViewportOffset;
            this._viewModel.ViewportOffset = -1.0;
            // Setting the offset to -1.0 first and then back to the saved value makes both
            // assignments real changes even when the offset did not move, so the view model raises
            // a change notification and the viewport handler re-applies the offset to the panel
            // for the new selection.
            this._viewModel.ViewportOffset = vp;
        }

        /// <summary>
        /// Event handler that handles the selection of a one patient in the patient list. If not already done, this will load
        /// and populate the entire patient model, and update related sub-ranges.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="eventArgs">The event arguments.</param>
        private async void OnViewModelSelectedPatientPropertyChangedAsync(object? sender, PropertyChangedEventArgs eventArgs)
        {
            // The view model's selection is typed more loosely, so anything that is not an
            // IPatientModel becomes null here.
            this.SelectedPatient = this._viewModel!.SelectedPatient as IPatientModel;
        }

        /// <summary>
        /// Event handler that ensures that the attending doctor selection is updated if the viewport changes.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="eventArgs">The event arguments.</param>
        private async void OnViewModelViewportOffsetPropertyChangedAsync(object? sender, PropertyChangedEventArgs eventArgs)
        {
            if (this._panel is { } panel)
            {
                var dispatcher = this.Dispatcher;

                // Panel changes run on the UI thread, because the offset change may be raised from
                // another thread by the view model.
                await dispatcher.InvokeAsync(delegate
                {
                    // Resetting the scroll info with NaN viewport sizes applies only when
                    // ScrollPerRange is set; the extent sizes are kept as they are.
                    if (panel.ScrollPerRange is { })
                    {
                        panel.UpdateScrollInfo(panel.ExtentWidth, panel.ExtentHeight, double.NaN, double.NaN);
                    }

                    // The order matters: set the offset, recompute the scroll info from the
                    // viewport, then measure and redraw; the layout and visual offsets are reset
                    // to zero afterwards.
                    panel.SetVerticalOffset(panel.ViewModel!.ViewportOffset);
                    panel.InvalidateScrollInfoFromViewport();
                    panel.InvalidateMeasure();
                    panel.InvalidateVisual();
                    panel.SetLayoutOffset(default);
                    panel.SetVisualOffset(default);
                });
            }
        }

        #endregion Event handlers


        
        #region Private helper methods

        /// <summary>
        /// Focus the currently selected item in the list view. If no item is currently selected, then the first item will
        /// be selected and focused.
        /// </summary>
        private Task<bool> FocusSelectedItemAsync(bool forceSelection)
        {
            var retVal = new TaskCompletionSource<bool>();

            Task.Run(async () =>
            {
                retVal.SetResult(await Task.FromResult(false));
            });

            return retVal.Task;
        }

        /// <summary>
        /// Focus the search box.
        /// </summary>
        private bool FocusSearchBox()
        {
            return this.tbxSearchText.Focus();
        }

        /// <summary>
        /// Focus the parent container, i.e. the first parent control with the <see cref="FrameworkElement.Focusable"/> property set to <code>True</code>.
        /// </summary>
        private bool FocusParent()
        {
            // Walks up the logical parents until a focusable element is found; if none exists, the
            // focused element of the scope is set to null and false is returned.
            var container = (FrameworkElement?) this.lvwListView.Parent;

            while (container is { } && !container.Focusable)
            {
                container = (FrameworkElement?) container.Parent;
            }

            // This only sets the logical focus within the focus scope, not the keyboard focus.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this.lvwListView), container);
            return container is { };
        }

        /// <summary>
        /// Focus the list view.
        /// </summary>
        private bool FocusListView()
        {
            // Returns true when the keyboard focus is already inside the list, for example on an
            // item, so it is not taken away from that item.
            if (this.lvwListView.IsKeyboardFocusWithin)
            {
                return true;
            }
                
            return this.lvwListView.Focus();
        }

        #region Event handlers

        /// <summary>
        /// Open the attending doctor selection.
        /// </summary>
        private Task OpenAttendingDoctorSelection()
        {
            // The drop-down is opened through the dispatcher, so this call may be made from any
            // thread.
            return this.Dispatcher.InvokeAsync(() => this.cmbAttendingDoctor.IsDropDownOpen = true).Task;
        }

        /// <summary>
        /// Sort the list by the selected column.
        /// </summary>
        /// <param name="columnId">ID of the column in the list view. Passed as <code>Content</code> property of the respective grid view column header.</param>
        private Task HandleColumnClickedAsync(string columnId)
        {
            return this.Dispatcher.InvokeAsync(async delegate
            {
            }).Task;
        }

        /// <summary>
        /// Handle special short cut keys, like next on Ctrl+F, or abort on Ctrl+C.
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        private Task HandleSpecialKeysAsync(KeyEventArgs eventArgs)
        {
            return Task.Run(delegate
            {
            });
        }

        /// <summary>
        /// Show the context menu of the currently selected item.
        /// </summary>
        private void ShowContextMenu()
        {
            var selectedGuid = this.lvwListView.SelectedGuid;

            if (!selectedGuid.HasValue)
            {
                return;
            }

            var imin = -1;
            
            // Index i is used both for the collection and for the item container, so indexes 0
            // through Count - 1 are searched. The loop stops at the first item whose Guid matches
            // the selection.
            for (var i = 0; i < this.ViewModel!.VirtualizedCollection.Count; i++)
            {
                var vItem = this.ViewModel.VirtualizedCollection[i];
                
                IIdentifyable? item;
                
                item = vItem.Value;

                // Slots that have not been loaded yet have a null Value and can never match.
                if (item is null)
                {
                    continue;
                }
                
                if (selectedGuid.GetValueOrDefault() != item.Guid)
                {
                    continue;
                }
            
                imin = i;
                break;
            }
            
            if (imin == -1)
            {
                return;
            }

            // With virtualization, no container exists for a row that has scrolled out of view, so
            // no menu is shown in that case.
            var container = (ListViewItem?) this.lvwListView.ItemContainerGenerator.ContainerFromIndex(imin);

            if (container is null)
            {
                return;
            }
            
            this.ShowContextMenu(container);
        }

        /// <summary>
        /// Show the context menu of the passed list view item.
        /// </summary>
        /// <param name="item">The item for which we wish to show the context menu.</param>
        private void ShowContextMenu(ListViewItem item)
        {
            // The parameter is not nullable, but a null item is still handled here by returning
            // early.
            if (item is null)
            {
                return;
            }

            var value = item.Content as VirtualPatientListViewItem;

            if (value is null)
            {
                return;
            }

            // The item must lie within the loaded cache window [CurrentCacheOffset,
            // CurrentCacheOffset + Count). Example: offset 100 and Count 30 accept indexes 100
            // through 129.
            if (value.CurrentIndex < this.ViewModel!.CurrentCacheOffset)
            {
                return;
            }
            
            if (value.CurrentIndex >= this.ViewModel!.CurrentCacheOffset + this.ViewModel!.VirtualizedCollection.Count)
            {
                return;
            }

            if (value.Value is null)
            {
                return;
            }
            
            // If no context menu is found for the item, nothing is opened.
            this.ApplyContextMenu(item, out var contextMenu);

            if (contextMenu is null)
            {
                return;
            }

            contextMenu.PlacementTarget = item;
            // The menu opens centred on the row, so it also appears correctly when opened with the
            // keyboard and no mouse position is available.
            contextMenu.Placement = PlacementMode.Center;
            contextMenu.IsOpen = true;
        }

        #endregion Event handlers

        #endregion Private helper methods
    }
}
