/*
 * Code-behind for a WPF light desk view that shows media frames in MediaFrameList and passes user
 * input to an ILightDeskWorkspaceViewModel. Assigning ViewModel sets the DataContext, subscribes a
 * RequestDispatcher to the view model's ViewRequests and watches the Model property so that the
 * model can be given an AssociatedView for this view. The dispatcher handles veil requests at once
 * and drains its other requests in ArrangeOverride. A veil is a bitmap snapshot of the frame list
 * shown in PaintedVeil. Mouse, thumb-drag, wheel and drop events are turned into view model calls
 * for selection, moving, zooming and adding media.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Rendering;
using VelnoLin.Presentation.Scenes3D.ViewportScenes.Base;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged;
using Evvovik.Business.MediaDisplay.Contracts;
using Evvovik.Presentation.MediaDisplay.Base;
using Evvovik.Presentation.MediaDisplay.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Presentation.Common.MediaWorkspace;

namespace Evvovik.Presentation.MediaDisplay
{
    public partial class LightDeskWorkspaceView : ILightDeskWorkspaceView, IRegistrationAware
    {
        #region consts
        /// <summary>
        /// At 96 DPI one bitmap pixel equals one device-independent unit, so the snapshot matches
        /// ActualWidth and ActualHeight 1:1.
        /// </summary>
        private const double DefaultBitmapDpi = 96.0;
        /// <summary>
        /// Divisor for the wheel delta: one standard notch of 120 gives a zoom step of 1.0, and two
        /// notches back (-240) give -2.0.
        /// </summary>
        private const double DefaultZoomScalingFactor = 120;
        /// <summary>
        /// These names are passed to DependencyProperty.Register and must match the CLR wrapper
        /// property names.
        /// </summary>
        private const string DependencyPropertyNameIsVeiled = "IsVeiled";
        private const string DependencyPropertyNameDimLayerVisibility = "DimLayerVisibility";
        #endregion

        #region fields
        private readonly MediaDropHelper _mediaDropHelper;
        private readonly RequestDispatcher _requestDispatcher;
        /// <summary>
        /// Watches property changes on the current view model and is cleared each time ViewModel is
        /// reassigned.
        /// </summary>
        private readonly NotifyPropertyChangedListener _viewModelChangedListener;
        private ILightDeskWorkspaceViewModel _viewModel;
        #endregion

        #region properties
        public ILightDeskWorkspaceViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }
            set
            {
                _viewModel = value;

                DataContext = value;

                // Detaching comes before the null check, so listeners on a previous view model are
                // removed even when null is assigned.
                _viewModelChangedListener.DetachAll();

                if (ViewModel == null)
                {
                    return;
                }

                _requestDispatcher.SubscribeTo(ViewModel.ViewRequests);

                // OnModelChanged runs whenever the view model raises a change for its Model
                // property.
                _viewModelChangedListener.Attach(ViewModel, viewModel => viewModel.Model,
                    OnModelChanged);
            }
        }

        public Visibility DimLayerVisibility
        {
            get
            {
                return (Visibility) GetValue(DimLayerVisibilityProperty);
            }
            set
            {
                SetValue(DimLayerVisibilityProperty, value);
            }
        }

        public bool IsVeiled
        {
            get
            {
                return (bool) GetValue(IsVeiledProperty);
            }
            // Only the veil methods change this value, so it reflects whether a snapshot is
            // currently shown.
            private set
            {
                SetValue(IsVeiledProperty, value);
            }
        }
        #endregion

        #region construction
        public LightDeskWorkspaceView(MediaDropHelper mediaDropHelper)
        {
            _viewModelChangedListener = new NotifyPropertyChangedListener();
            _mediaDropHelper = mediaDropHelper;

            InitializeComponent();

            MouseDown += OnMouseDown;

            // Requests that must wait for layout are queued and then handled from ArrangeOverride;
            // the dispatcher is given InvalidateArrange as its callback.
            _requestDispatcher = new RequestDispatcher(Dispatcher, InvalidateArrange);

            // Veil requests skip the arrange queue and are handled as soon as they arrive.
            _requestDispatcher.HandleImmediateRequest<SetVeilStateRequest>(
                HandleVeilStateRequest);
        }
        #endregion

        #region DependencyProperties

        #region IsVeiled Property
        public static readonly DependencyProperty IsVeiledProperty =
            DependencyProperty.Register(DependencyPropertyNameIsVeiled,
                typeof (bool), typeof (LightDeskWorkspaceView),
                new PropertyMetadata());
        #endregion
        #region DimLayerVisibility Property
        public static readonly DependencyProperty DimLayerVisibilityProperty =
            DependencyProperty.Register(DependencyPropertyNameDimLayerVisibility,
                typeof (Visibility), typeof (LightDeskWorkspaceView),
                new UIPropertyMetadata(Visibility.Hidden));
        #endregion

        #endregion

        #region methods

        #region private methods
        /// <summary>
        /// Walks up the visual tree, starting from the parent of the given object, until it reaches
        /// a ListBoxItem or the root, and returns null when no ListBoxItem encloses the object.
        /// </summary>
        private static ListBoxItem GetItem(DependencyObject item)
        {
            DependencyObject current;
            ListBoxItem matchingItem;
            do
            {
                current = VisualTreeHelper.GetParent(item);
                matchingItem = current as ListBoxItem;
                item = current;
            } while (current != null && matchingItem == null);

            return matchingItem;
        }

        /// <summary>
        /// Returns false while no view model is assigned, so drops are refused until one is set.
        /// </summary>
        private bool CanExecuteDropHandler(
            IEnumerable<IMediaSummaryContainer> summaries)
        {
            return ViewModel != null && ViewModel.CanAdd(summaries);
        }

        private void HandleVeilStateRequest(SetVeilStateRequest request)
        {
            if (request.VeilState)
            {
                GenerateVeil();
            }
            else
            {
                ResetVeil();
            }
        }

        /// <summary>
        /// The snapshot is removed at once, but the redraw of the list and its realized item
        /// containers is queued on the dispatcher, and IsVeiled is cleared before that queued work
        /// runs.
        /// </summary>
        private void ResetVeil()
        {
            PaintedVeil.Source = null;

            Dispatcher.BeginInvoke(new Action(() =>
            {
                // FORCE DOUBLE RENDERING
                MediaFrameList.InvalidateVisual();
                InvalidateVisual();

                // ContainerFromIndex returns null for items without a generated container, and the
                // type check skips those.
                for (var i = 0; i < MediaFrameList.Items.Count; i++)
                {
                    var container = MediaFrameList.ItemContainerGenerator.ContainerFromIndex(i);

                    var lboxItem = container as ListBoxItem;
                    if (lboxItem != null)
                    {
                        lboxItem.InvalidateVisual();
                    }
                }
            }));

            IsVeiled = false;
        }

        private void GenerateVeil()
        {
            // RenderTargetBitmap needs positive pixel sizes. Before the view is laid out the
            // method returns here, and IsVeiled keeps its previous value.
            if (0 >= ActualWidth || 0 >= ActualHeight)
            {
                return;
            }

            // The int casts truncate, so a width of 300.7 becomes a 300-pixel bitmap.
            var renderer = new RenderTargetBitmap((int) ActualWidth, (int) ActualHeight, DefaultBitmapDpi,
                DefaultBitmapDpi, PixelFormats.Pbgra32);

            // Only the frame list is rendered, not the whole view, and the frozen image is shown
            // in PaintedVeil.
            renderer.Render(MediaFrameList);

            PaintedVeil.Source = renderer;
            IsVeiled = true;
        }
        #endregion

        #region events
        private void MoveElementDragStarted(object sender, DragStartedEventArgs e)
        {
            // The dragged thumb's data context is the element view model, and from it the matching
            // list container is found and selected.
            var item = MediaFrameList.ItemContainerGenerator.ContainerFromItem(((FrameworkElement) e.OriginalSource)
                .DataContext) as ListBoxItem;
            if (item == null)
            {
                return;
            }

            item.IsSelected = true;
        }

        private void MoveElementDragDelta(object sender, DragDeltaEventArgs args)
        {
            var thumb = args.OriginalSource as FrameworkElement;
            var dataContextViewModel = thumb?.DataContext as ILightDeskElementViewModel;

            if (dataContextViewModel == null)
            {
                return;
            }

            // The new position is the current position plus the drag offset, so X 50 with
            // HorizontalChange 12 moves the element to 62; this needs ViewModel to be assigned.
            ViewModel.MoveElement(
                dataContextViewModel, dataContextViewModel.X + args.HorizontalChange,
                dataContextViewModel.Y + args.VerticalChange);
        }

        /// <summary>
        ///     Needed to support single media zooming.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MediaFrameListOnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Scans the item containers in index order for the first one under the mouse, selects
            // its item and focuses the list if it was not already selected, and clears isInside to
            // end the scan.
            var idx = 0;

            var isInside = true;
            while (isInside && MediaFrameList.Items.Count > idx)
            {
                var item = MediaFrameList.ItemContainerGenerator.ContainerFromIndex(idx) as ListBoxItem;

                if (item != null && item.IsMouseOver)
                {
                    if (MediaFrameList.SelectedItem != item.DataContext)
                    {
                        MediaFrameList.SelectedItem = item.DataContext;
                        MediaFrameList.Focus();
                    }

                    isInside = false;
                }

                idx++;
            }

            // The zoom command runs only when the pointer is over no item container, with the
            // wheel delta divided by 120, so 120 becomes 1.0; the event is not marked handled.
            if (isInside)
            {
                if (ViewModel.CurrentFrameZoomCommand.CanExecute(e.Delta/DefaultZoomScalingFactor))
                {
                    ViewModel.CurrentFrameZoomCommand.Execute(e.Delta/DefaultZoomScalingFactor);
                }
            }
        }

        private void OnItemSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Focus() needed for hotkeys in combination with documentviews of exposure to work
            // this is a workaround.
            if (ViewModel != null) ViewModel.CurrentElement = ((ListBox) sender).SelectedItem as ILightDeskElementViewModel;
            Focus();
        }

        private void OnLightDeskSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Frames are laid out and maximized against the size that the desk is shown at.
            if (ViewModel != null) ViewModel.LightDeskSize = e.NewSize;
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs args)
        {
            Focus();
        }

        private void OnModelChanged()
        {
            // Nothing happens when the view model does not expose an ILightDeskWorkspaceModel or
            // its model is null.
            var workspace = ViewModel as IViewModel<ILightDeskWorkspaceModel>;

            var model = workspace?.Model;
            if (model == null)
            {
                return;
            }

            // Stores an AssociatedView wrapping this view in the model's mixin store, replacing
            // the one set by any earlier model change.
            model.Mixin().Set(new AssociatedView(this));
        }

        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            // As a preview handler this runs before child controls see the press. The enclosing
            // item becomes focusable only under NoSpecificInteraction, and its element becomes
            // CurrentElement; the chain stops at the first null.
            GetItem(e.OriginalSource as DependencyObject)
                .InvokeOnInstanceIfNotNull(view =>
                {
                    view.Focusable = ViewModel.Model.Interaction is NoSpecificInteraction;

                    return view.DataContext as ILightDeskElementViewModel;
                })
                .InvokeOnInstanceIfNotNull(viewModel => { return ViewModel.CurrentElement = viewModel; });
        }

        private void OnElementEdited(object sender, RoutedEventArgs e)
        {
            // Every routed event reaching this handler is marked handled, even when its arguments
            // are not ElementEditedEventArgs.
            e.Handled = true;

            if (!(e is ElementEditedEventArgs)) return;
            ViewModel?.ElementEdited();
        }
        #endregion

        #region handle drop
        /// <summary>
        ///     Handles Drop Operations
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDrop(DragEventArgs e)
        {
            // A refused drop returns without setting Handled.
            if (!_mediaDropHelper.CanExecute(e, CanExecuteDropHandler))
            {
                return;
            }

            _mediaDropHelper.Execute(e, dropDataList =>
            {
                var positionToDrop = new Point();

                // The drop position is read through a synchronous Dispatcher.Invoke, so
                // positionToDrop is set before Add uses it.
                Dispatcher.Invoke(() => { positionToDrop = e.GetPosition(this); },
                    DispatcherPriority.DataBind);

                ViewModel.Add(dropDataList, positionToDrop, true);
            });

            e.Handled = true;
        }

        /// <summary>
        ///     Handles DragEnter and DragOver Operations
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDragOver(DragEventArgs e)
        {
            // Incompatible data leaves the event unhandled and keeps the effects set by the base
            // class, while compatible data the view model cannot add gets DragDropEffects.None.
            base.OnDragOver(e);

            if (!_mediaDropHelper.ContainedDataIsCompatible(e))
            {
                return;
            }

            e.Handled = true;

            if (!_mediaDropHelper.CanExecute(e, CanExecuteDropHandler))
            {
                e.Effects = DragDropEffects.None;
            }
        }
        #endregion

        #region arrangement
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            var arrangeOverride = base.ArrangeOverride(arrangeBounds);

            // Queued requests run after the base arrange pass, once the children have their new
            // layout.
            _requestDispatcher.HandleArrangeRequests();

            return arrangeOverride;
        }
        #endregion
        #endregion

        #region API
        public void SetKeyboardFocus()
        {
            Focus();
        }

        public void OnRegistered()
        {
            // Focus is deferred to Loaded priority, so it runs after higher-priority work such as
            // pending data binding and rendering on the current thread's dispatcher.
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
            {
                Focus();
            }), DispatcherPriority.Loaded);
        }

        public void OnUnregistered(bool saveConfiguration)
        {
        }

        public bool CanAdd(IEnumerable<IMediaSummaryContainer> items)
        {
            // Unlike the drop check, this calls ViewModel directly, so a view model must already
            // be assigned.
            return ViewModel.CanAdd(items);
        }

        public void Add(IEnumerable<IMediaSummaryContainer> items)
        {
            ViewModel.Add(items);
        }
        #endregion
    }
}
