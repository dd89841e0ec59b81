/*
 * Hosts a 3D timeline in which each group of items is laid out at a fixed depth along the Z axis,
 * and moves a camera, its lights and a floor gradient along that axis to the chosen group. The
 * view model arrives through DataContext; the ViewModel setter then binds the media and session
 * containers, subscribes to view-model events and sizes the floor, and switching modes re-binds
 * those handlers around the ViewMode change. Keyboard commands, mouse wheel, touch swipes and
 * clicks all go through a shared current container, the last activated item and a selection
 * anchor. These set the current group, hover state and selection. Pressing on an image and moving
 * past the system drag distance starts a drag with a custom cursor. Summary previews leave the
 * control as bubbling SummaryChanged events, each carrying a Show, Hide, Fix or Release action.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Cursors;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Controls.OpenMedia;
using VelnoLin.Tools;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Exceptions;
using Evvovik.Galdedor.Presentation.Common.Events;
using Evvovik.Presentation.MediaManagement.Helper;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineAnimation;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineView;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    /// <summary>
    ///     Interaction logic for TimelineScene.xaml
    /// </summary>
    public partial class TimelineScene : UserControl, INotifyPropertyChanged
    {
        #region TimelineViewPresentation
        #region SpecialEnum

        /// <summary>
        /// INITIAL is only the starting value of _viewMode, so the constructor's switch to
        /// MEDIA_VIEW gets past the setter's equality guard and picks a container.
        /// </summary>
        public enum TimelineViewMode
        {
            SESSION_VIEW,
            MEDIA_VIEW,
            INITIAL
        }

        #endregion

        #region DependencyProperties

        /// <summary>
        /// The light positions default to (0, 3, -30) and are then set or animated on every camera
        /// move in MoveCameraAndSpotlightsToSpecificDate.
        /// </summary>
        public static readonly DependencyProperty LightPositionProperty = DependencyPropertyUtil.Register<Point3D, TimelineScene>(e => e.LightPosition, new Point3D(0, 3, -30));
        public static readonly DependencyProperty CarpetLightPositionProperty = DependencyPropertyUtil.Register<Point3D, TimelineScene>(e => e.CarpetLightPosition, new Point3D(0, 3, -30));
        /// <summary>
        /// The change callback passes each new value to both the media and the session sub view
        /// models of the current _viewModel.
        /// </summary>
        public static readonly DependencyProperty OpenMediaViewModelProperty = DependencyPropertyUtil.Register<OpenMediaViewModel, TimelineScene>(e => e.OpenMediaViewModel,
                                                                                                                                                delegate (TimelineScene timelineScene, OpenMediaViewModel oldValue, OpenMediaViewModel newValue)
                                                                                                                                                {
                                                                                                                                                    timelineScene._viewModel.TimelineMediaViewModel.OpenMediaViewModel = newValue;
                                                                                                                                                    timelineScene._viewModel.TimelineSessionViewModel.OpenMediaViewModel = newValue;
                                                                                                                                                });
        public static readonly DependencyProperty LightPositionNextCoverflowProperty = DependencyPropertyUtil.Register<Point3D, TimelineScene>(e => e.LightPositionNextCoverflow, new Point3D(0, 3, -30));
        /// <summary>
        /// Defaults to open. OnLoaded, the drag code and OnDrop then recompute it from the
        /// selection and drag state.
        /// </summary>
        public static readonly DependencyProperty IsWorkstationOpenProperty = DependencyPropertyUtil.Register<bool, TimelineScene>(e => e.IsWorkstationOpen, true);

        #endregion

        #region Events

        /// <summary>
        /// Bubbles up from this control. Every raise in this class uses
        /// ShowMediaSummaryRoutedEventArgs, whose action tells listeners to show, hide, fix or
        /// release a summary.
        /// </summary>
        public static readonly RoutedEvent SummaryChangedEvent = EventManager.RegisterRoutedEvent("SummaryChanged", RoutingStrategy.Bubble,
                                                                                                  typeof (RoutedEventHandler), typeof (TimelineScene));

        public event RoutedEventHandler SummaryChanged
        {
            add { AddHandler(SummaryChangedEvent, value); }
            remove { RemoveHandler(SummaryChangedEvent, value); }
        }

        #endregion

        #region NavigationCommands

        /// <summary>
        /// The int parameter is a direction step. The constructor binds each command to
        /// NavigateVertical, NavigateHorizontal or SelectActivatedItem with the matching key
        /// modifier.
        /// </summary>
        public IFenterixUICommand<int> NavigateVerticalCommand { get; private set; }
        public IFenterixUICommand<int> NavigationHorizontalCommand { get; private set; }
        public IFenterixUICommand<int> NavigateVerticalCtrlCommand { get; private set; }
        public IFenterixUICommand<int> NavigationHorizontalCtrlCommand { get; private set; }
        public IFenterixUICommand<int> NavigateVerticalShiftCommand { get; private set; }
        public IFenterixUICommand<int> NavigationHorizontalShiftCommand { get; private set; }
        public IFenterixUICommand SelectCommand { get; private set; }
        public IFenterixUICommand SelectCtrlCommand { get; private set; }
        public IFenterixUICommand SelectShiftCommand { get; private set; }
        public IFenterixUICommand DeleteCommand { get; private set; }

        #endregion

        #region System Events

        /// <summary>
        /// Each event starts with an empty delegate, so it can be invoked directly without a null
        /// check even when nobody subscribed.
        /// </summary>
        public event Action ViewModeChangedAction = delegate { };
        public event Action StartChangingViewModeAction = delegate { };
        public event PropertyChangedEventHandler PropertyChanged = delegate { };
        public event EventHandler<FenterixValueEventArgs<IEnumerable<IMediaSummaryContainer>>> SelectedItemsChanged = delegate { };
        public event EventHandler<FenterixValueEventArgs<IMediaSummaryContainer>> ItemActivated = delegate { };

        #endregion

        #region Private Fields

        /// <summary>
        /// Visuals found by one SyncVisualControlsWithData call are removed from the viewport at
        /// the start of the next call, not right away.
        /// </summary>
        private readonly List<Visual3D> _listWithObjectsToRemove = new List<Visual3D>();
        /// <summary>
        /// Filled on an image mouse down and emptied on mouse up, at the end of a drag interaction,
        /// or after a drop that moved the items.
        /// </summary>
        private readonly List<ITimelineItemViewModelBase> _imageDataToDrag = new List<ITimelineItemViewModelBase>();
        /// <summary>
        /// A snapshot of the viewport children taken in the constructor. SyncVisualControlsWithData
        /// never queues these for removal.
        /// </summary>
        private readonly List<Visual3D> _constantViewportItems = new List<Visual3D>();
        /// <summary>
        /// Emptied in SyncVisualControlsWithData whenever the current view has coverflows.
        /// </summary>
        private Dictionary<DateTime, List<TimelineLabel>> _timelineMarkDictionary = new Dictionary<DateTime, List<TimelineLabel>>();

        // Command with ItemActivation
        private ITimelineItemViewModelBase _lastActivatedItem;

        // Command with SelectedActivation
        private ITimelineItemViewModelBase _initialSelectedItem;

        // Mouse Interaction
        private Point MousePositionWhenClickedOnImage { get; set; }

        // Touch Interaction
        private TouchPoint _touchDownPositionOnScreen;
        /// <summary>
        /// Set by the touch down and touch up handlers and set back to null after a swipe moves the
        /// camera.
        /// </summary>
        private TouchPoint _touchUpPositionOnScreen;

        // Drag Interaction
        private bool _isDragging;
        /// <summary>
        /// Set to false just before DoDragDrop. It becomes true only when OnDrop runs on this
        /// control during the drag, and that skips the selection handling that follows the drag.
        /// </summary>
        private bool _isLocalDrop;
        /// <summary>
        /// Holds the cursor state last applied during drag feedback, so the cursor only changes
        /// when a drop target becomes valid or stops being valid.
        /// </summary>
        private bool _givesCustomFeedback;
        private Cursor _cursorWithDragImage;

        // Data    
        private TimelineViewModel _viewModel;
        /// <summary>
        /// The coverflow a deferred scroll will go to. Non-null means a dispatcher callback is
        /// already queued, and further requests only replace the target.
        /// </summary>
        private ICoverflowViewModel _scrollingTargetCoverflow;
        /// <summary>
        /// The camera animation whose Completed handler is attached. When a newer animation
        /// replaces it, that handler is detached from it.
        /// </summary>
        private Point3DAnimation _lastAnimation;

        // Timeline Switch
        private TimelineRotationAnimation _timelineSwitchAnimation;
        /// <summary>
        /// Follows the camera position exactly, because it gets the same values and the same
        /// animation object as the camera.
        /// </summary>
        private FadeOutAnimatable _fadeOutAnimatable;
        /// <summary>
        /// True from Play until the animation-completed callback. While true, further requests to
        /// switch the view are ignored.
        /// </summary>
        private bool _timelineSwitchAnimationPlaying;
        /// <summary>
        /// Set only by the ViewMode setter: the media container in media view, the session
        /// container in session view. Every navigation, selection and summary handler works on it.
        /// </summary>
        private TimelineContainer _currentCoverflowsContainer;

        // View
        private TimelineViewMode _viewMode = TimelineViewMode.INITIAL;

        #endregion

        #region Constants

        /// <summary>
        /// A coverflow at index p sits at z = 10 + 20·p; for example index 0 is at 10 and index 3
        /// at 70. The camera stays one DISTANCE_BETWEEN_ITEMS in front of the coverflow it shows.
        /// </summary>
        public const double FRONT_DISTANCE_BETWEEN_ITEMS = 10;
        public const double CAMERA_BORDER_CARPET_START_UP = -11;
        public const double DISTANCE_BETWEEN_ITEMS = 20;
        /// <summary>
        /// The floor spans x from -12 to 12 and always starts at z = -50. Its far edge follows the
        /// last coverflow.
        /// </summary>
        private const double BORDER_CARPET_WIDTH = 24;
        private const double BORDER_CARPET_START_UP = -50;
        /// <summary>
        /// The minimum vertical finger travel between touch down and touch up, in the scene's
        /// coordinates, that counts as a swipe to the next coverflow.
        /// </summary>
        private const int TOUCH_SCROLL_DELTA = 30;

        #endregion

        #region WorkstationItems

        /// <summary>
        /// Mirrors the current selection into WorkstationItemViewModel instances. Its error
        /// callback is empty, so a failure for one item is not passed on.
        /// </summary>
        private readonly ObservableCollectionSynchronizer<ITimelineItemViewModelBase, WorkstationItemViewModel> _sync;
        private readonly ObservableCollection<WorkstationItemViewModel> _workstationItems;
        /// <summary>
        /// Caches the design-mode default after the first read of IsInDesignMode.
        /// </summary>
        private static bool? _isInDesignMode;

        #endregion

        #region Constructors

        /// <summary>
        /// Class handlers fire for every instance. The wheel handler is registered with
        /// handledEventsToo set to true, so scrolling still works after a child has marked the
        /// wheel event handled.
        /// </summary>
        static TimelineScene()
        {
            EventManager.RegisterClassHandler(typeof (TimelineScene), UIElement.PreviewMouseWheelEvent, new MouseWheelEventHandler(ScrollingEvent), true);
            EventManager.RegisterClassHandler(typeof (TimelineScene), UIElement.TouchDownEvent, new EventHandler<TouchEventArgs>(Viewport3DTouchDown));
            EventManager.RegisterClassHandler(typeof (TimelineScene), UIElement.TouchUpEvent, new EventHandler<TouchEventArgs>(Viewport3DTouchUp));
            EventManager.RegisterClassHandler(typeof (TimelineScene), UIElement.MouseMoveEvent, new MouseEventHandler(MouseMoveHandler));
            EventManager.RegisterClassHandler(typeof (TimelineScene), UIElement.PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(TimelineSceneMouseLeftButtonUp));
        }

        public TimelineScene()
        {
            NavigateVerticalCommand = new FenterixUICommand<int>(e => NavigateVertical(e));
            NavigationHorizontalCommand = new FenterixUICommand<int>(e => NavigateHorizontal(e));
            NavigateVerticalCtrlCommand = new FenterixUICommand<int>(e => NavigateVertical(e, KeyModifiers.Ctrl));
            NavigationHorizontalCtrlCommand = new FenterixUICommand<int>(e => NavigateHorizontal(e, KeyModifiers.Ctrl));
            NavigateVerticalShiftCommand = new FenterixUICommand<int>(e => NavigateVertical(e, KeyModifiers.Shift));
            NavigationHorizontalShiftCommand = new FenterixUICommand<int>(e => NavigateHorizontal(e, KeyModifiers.Shift));
            SelectCommand = new FenterixUICommand(e => SelectActivatedItem());
            SelectCtrlCommand = new FenterixUICommand(e => SelectActivatedItem(KeyModifiers.Ctrl));
            SelectShiftCommand = new FenterixUICommand(e => SelectActivatedItem(KeyModifiers.Shift));
            DeleteCommand = new FenterixUICommand(e => DeleteItem());

            // InitializeComponent has to run first, because InitializeTimelineContainer and the
            // rest of the constructor use elements named in XAML.
            InitializeComponent();
            InitializeTimelineContainer();

            // In the designer the constructor stops here, so the synchronizer, fade animatable,
            // switch animation and event wiring are never created.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            _sync = new ObservableCollectionSynchronizer<ITimelineItemViewModelBase, WorkstationItemViewModel>(
                model => new WorkstationItemViewModel(model),
                (model, exception) => { });

            _fadeOutAnimatable = new FadeOutAnimatable();
            _fadeOutAnimatable.DistanceBetweenItem = DISTANCE_BETWEEN_ITEMS;
            _fadeOutAnimatable.FrontDistanceBetweenItems = FRONT_DISTANCE_BETWEEN_ITEMS;

            _workstationItems = _sync.ObservableCollection;

            // Everything in the viewport at this point is treated as fixed scene content that sync
            // never removes.
            foreach (var visual3D in Viewport.Children)
            {
                _constantViewportItems.Add(visual3D);
            }

            _timelineSwitchAnimation = new TimelineRotationAnimation(CarpetRotationNode, Viewport);
            _timelineSwitchAnimationPlaying = false;

            // This runs the ViewMode setter's full path, because _viewMode is still INITIAL: it
            // picks the media container, releases any summary and raises ViewModeChangedAction.
            // SetCurrentViewModelView returns early because no view model is set yet.
            ViewMode = TimelineViewMode.MEDIA_VIEW;

            Focusable = true;
            SetupEventHandlers();
        }

        /// <summary>
        /// Only the session view supports deleting. In media view the command does nothing.
        /// </summary>
        private void DeleteItem()
        {
            if (ViewModel.Current is TimelineSessionViewModel)
            {
                (ViewModel.Current as TimelineSessionViewModel).DeleteSelectedSession();
            }
        }

        #endregion

        #region CustomEvents

        /// <summary>
        /// Setting the same value returns at once. A new value releases the summary, makes one
        /// container visible and hides the other, switches the view model's current view and raises
        /// ViewModeChangedAction. Handlers attached to the old container are not moved, so
        /// SetViewMode detaches them before setting this and attaches them afterwards.
        /// </summary>
        public TimelineViewMode ViewMode
        {
            get { return _viewMode; }
            set
            {
                if (_viewMode.Equals(value))
                {
                    return;
                }
                _viewMode = value;
                ReleaseMediaSummary();

                if (_viewMode.Equals(TimelineViewMode.MEDIA_VIEW))
                {
                    _currentCoverflowsContainer = CoverflowsMediaContainer;
                    CoverflowsMediaContainer.SetVisibility(Visibility.Visible);
                    CoverflowsSessionContainer.SetVisibility(Visibility.Hidden);
                }
                else if (_viewMode.Equals(TimelineViewMode.SESSION_VIEW))
                {
                    _currentCoverflowsContainer = CoverflowsSessionContainer;
                    CoverflowsMediaContainer.SetVisibility(Visibility.Hidden);
                    CoverflowsSessionContainer.SetVisibility(Visibility.Visible);
                }
                SetCurrentViewModelView();
                ViewModeChangedAction();
            }
        }

        public FrameworkElement MainScene
        {
            get { return Viewport; }
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Zurückgegebene IMediaSummaryContainer!<br/>
        ///     -shallow copy!<br/>
        ///     -journal muss gesondert abgerufen werden<br/>
        /// </summary>
        public IEnumerable<IMediaSummaryContainer> SelectedItems
        {
            // Non-media items project to null through the conditional access, so in session view
            // the sequence holds one null per selected item. Without a view model the property
            // returns null.
            get
            {
                if (_viewModel != null)
                {
                    return _viewModel.Current.SelectedItems.Select(e => (e as TimelineMediaItemViewModel)?.ToMediaSummary());
                }
                return null;
            }
        }

        /// <summary>
        /// Returns 0 without a view model, which makes ScrollTo(int) do nothing.
        /// </summary>
        public int TimelineItemsCount
        {
            get
            {
                if (_viewModel != null)
                {
                    return _viewModel.Current.CoverflowsCount;
                }
                return 0;
            }
        }

        public IEnumerable<WorkstationItemViewModel> WorkstationItems
        {
            get { return _workstationItems; }
        }

        #endregion

        #region DependencyProperties

        public OpenMediaViewModel OpenMediaViewModel
        {
            get { return (OpenMediaViewModel) GetValue(OpenMediaViewModelProperty); }
            set { SetValue(OpenMediaViewModelProperty, value); }
        }

        public bool IsWorkstationOpen
        {
            get { return (bool) GetValue(IsWorkstationOpenProperty); }
            set { SetValue(IsWorkstationOpenProperty, value); }
        }

        public Point3D LightPosition
        {
            get { return (Point3D)GetValue(LightPositionProperty); }
            set { SetValue(LightPositionProperty, value); }
        }

        public Point3D CarpetLightPosition
        {
            get { return (Point3D)GetValue(CarpetLightPositionProperty); }
            set { SetValue(CarpetLightPositionProperty, value); }
        }

        public Point3D LightPositionNextCoverflow
        {
            get { return (Point3D)GetValue(LightPositionNextCoverflowProperty); }
            set { SetValue(LightPositionNextCoverflowProperty, value); }
        }

        #endregion

        /// <summary>
        /// Reads the default metadata value of DesignerProperties.IsInDesignModeProperty as
        /// registered for FrameworkElement, once per process, and keeps it in the static cache.
        /// </summary>
        private static bool IsInDesignMode
        {
            get
            {
                if (!_isInDesignMode.HasValue)
                {
                    var prop = DesignerProperties.IsInDesignModeProperty;
                    _isInDesignMode = (bool) DependencyPropertyDescriptor
                                                 .FromProperty(prop, typeof (FrameworkElement))
                                                 .Metadata.DefaultValue;
                }

                return _isInDesignMode.Value;
            }
        }

        /// <summary>
        /// Setting DataContext here raises OnPropertyChanged, which assigns this property again
        /// with the same object. That second assignment stops at the equality guard, because
        /// _viewModel was already updated first.
        /// </summary>
        private TimelineViewModel ViewModel
        {
            get { return _viewModel; }
            set
            {
                if (_viewModel == value)
                {
                    return;
                }

                // Old subscriptions are removed while _viewModel still points at the old model,
                // because the unregister code reads _viewModel.Current.
                if (_viewModel != null)
                {
                    UnregisterAllEventHandlers();
                }

                _viewModel = value;
                DataContext = value;
                _fadeOutAnimatable.TimelineViewModel = _viewModel;

                // The view model is first told which view is current, so that the handlers
                // registered next attach to that view's Current, and then the floor is sized to
                // its coverflow count.
                if (_viewModel != null)
                {
                    SetCurrentViewModelView();
                    RegisterAllEventHandlers();
                    SetCarpetGeometry();
                }
            }
        }

        #endregion

        #region HelperMethods

        /// <summary>
        /// For example, position 2 gives 10 + 20·2 = 50. MoveCameraAndSpotlightsToSpecificDate also
        /// calls this with position + 2 to place the floor highlight two coverflows ahead.
        /// </summary>
        public static double GetCoverflowCoordinateForPosition(int position)
        {
            return FRONT_DISTANCE_BETWEEN_ITEMS + (DISTANCE_BETWEEN_ITEMS * position);
        }

        /// <summary>
        /// Iterates over a ToList snapshot, so the loop does not depend on SelectedItems staying
        /// unchanged while items are deselected.
        /// </summary>
        public void ClearSelectedItems()
        {
            if (_viewModel == null || _viewModel.Current.SelectedItems == null)
            {
                return;
            }

            foreach (var item in _viewModel.Current.SelectedItems.ToList())
            {
                item.IsSelected = false;
            }
        }

        /// <summary>
        ///     sets the next collection to the current one
        ///     direction: 1 = forwards | -1 = backwards
        ///     returns false if the call passed through but wasn't executed
        /// </summary>
        /// <param name="delta"></param>
        /// <returns></returns>
        public bool ScrollTo(int delta)
        {
            // Any delta becomes a single step: negative gives -1, zero or positive gives +1. The
            // neighbour is looked up at -delta, so a wheel-down delta of -120 arrives here as +120
            // and moves to the coverflow at relative offset -1.
            if (TimelineItemsCount == 0)
            {
                return false;
            }

            delta = delta < 0 ? -1 : 1;

            ICoverflowViewModel nextCoverflow = _viewModel.Current.TryGetCoverflowRelativeTo(_currentCoverflowsContainer.CurrentCoverflow, -delta);
            if (nextCoverflow == null)
            {
                return false;
            }

            // The move itself is deferred to an idle dispatcher callback. Returning true only
            // means a target was queued.
            MarkForScrolling(nextCoverflow);
            return true;
        }

        /// <summary>
        ///     handle the drop of a Drag&Drop Operation
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDrop(DragEventArgs e)
        {
            // OnDrop runs inside DoDragDrop when the drop lands on this control. The flag tells
            // InitializeDragDrop not to deselect the dragged items afterwards.
            _isLocalDrop = true;

            if (e.Data.GetDataPresent("ImageData"))
            {
                IsWorkstationOpen = false;
            }
        }

        /// <summary>
        ///     used to listen to the propertychanged event of the DataContext
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // A DataContext that is not a TimelineViewModel gives null, which removes all handlers
            // from the previous model.
            base.OnPropertyChanged(e);

            if (e.Property == FrameworkElement.DataContextProperty)
            {
                ViewModel = e.NewValue as TimelineViewModel;
            }
        }

        #endregion

        #region InputHandlers

        private static void ScrollingEvent(object sender, MouseWheelEventArgs e)
        {
            // Event wird nur bei sender = Timeline geroutet.
            var target = (TimelineScene)sender;
            // The cast throws for any other sender type, so the conditional call only guards
            // against null.
            target?.ScrollTo(-e.Delta);
        }

        private static void Viewport3DTouchUp(object sender, TouchEventArgs e)
        {
            var target = (TimelineScene)sender;
            // The touch point is taken relative to the scene, the same frame as the touch down
            // position it is compared with.
            target?.ProcessTouchUpEvent(e.GetTouchPoint(target));
        }

        private static void Viewport3DTouchDown(object sender, TouchEventArgs e)
        {
            var target = (TimelineScene)sender;
            target?.UpdateTouchPosition(e.GetTouchPoint(target));
        }

        private static void TimelineSceneMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // when the mouse up event witch is catched by a HitTester contained in a UI Control with other mouseEvents
            var target = sender as TimelineScene;
            // Runs on the preview phase, so drag state is cleared even when an element inside the
            // scene handles the button-up itself.
            target?.TimelineSceneFinishDragInteraction();
        }

        private static void MouseMoveHandler(object sender, MouseEventArgs e)
        {
            var target = sender as TimelineScene;
            // Every mouse move over the scene checks whether a pending image press has become a
            // drag.
            target?.ViewportMouseMoveAfterImageMouseDown(e);
        }

        #endregion

        #region CustomMethods

        /// <summary>
        /// Without an activated item, the newest item of the current coverflow is activated first.
        /// If that fails, for example because there is no current coverflow or it is empty, nothing
        /// happens.
        /// </summary>
        private void SelectActivatedItem(KeyModifiers keyKeyModifier = KeyModifiers.None)
        {
            if (_lastActivatedItem == null)
            {
                ActivateLatestInCoverflow(_currentCoverflowsContainer.CurrentCoverflow);
                if (_lastActivatedItem == null)
                {
                    return;
                }
            }

            // Shift and Ctrl only change behaviour when the container allows multi-select.
            // Otherwise they fall through to the exclusive selection below.
            if (_currentCoverflowsContainer.IsMultiSelect)
            {
                if (keyKeyModifier == KeyModifiers.Shift)
                {
                    SelectFromInitialItemTo(_lastActivatedItem);
                    return;
                }
                if (keyKeyModifier == KeyModifiers.Ctrl)
                {
                    SelectItem(_lastActivatedItem, keyKeyModifier, true);
                    return;
                }
            }
            _currentCoverflowsContainer.DeselectAllItems();
            SelectItem(_lastActivatedItem, keyKeyModifier);
        }

        /// <summary>
        /// Mouse-enter and mouse-leave go to both containers, so the cursor changes over items in
        /// either view.
        /// </summary>
        private void SetupEventHandlers()
        {
            Viewport.MouseUp += ViewportOnMouseUp;
            IsVisibleChanged += VisibleChangedEvent;
            _timelineSwitchAnimation.PatientSessionSwitchAction += OnSwitchCurrentViewMode;
            _timelineSwitchAnimation.TimelineSwitchAnimationCompleted += OnSwitchAnimationCompleted;

            CoverflowsMediaContainer.ItemMouseEnterEvent += OnItemMouseEnterEvent;
            CoverflowsMediaContainer.ItemMouseLeaveEvent += OnItemMouseLeaveEvent;
            CoverflowsSessionContainer.ItemMouseEnterEvent += OnItemMouseEnterEvent;
            CoverflowsSessionContainer.ItemMouseLeaveEvent += OnItemMouseLeaveEvent;
        }

        private void NavigateVertical(int direction, KeyModifiers mod = KeyModifiers.None)
        {
            if (!HasCurrentCoverflow())
            {
                return;
            }

            // Moves one coverflow in the given direction and stays on the current one at either
            // end of the timeline.
            var cvm = _viewModel.Current.TryGetCoverflowRelativeTo(_currentCoverflowsContainer.CurrentCoverflow, direction) ?? _currentCoverflowsContainer.CurrentCoverflow;
            switch (mod)
            {
                case KeyModifiers.None:
                    SelectLatestInCoverflowExclusive(cvm, mod);
                    break;
                case KeyModifiers.Ctrl:
                    ActivateLatestInCoverflow(cvm);
                    break;
                case KeyModifiers.Shift:
                    ActivateLatestInCoverflow(cvm);
                    SelectFromInitialItemTo(_lastActivatedItem);
                    break;
            }
            // ScrollTo(int) negates its argument before looking up the neighbour, so passing
            // -direction moves the camera to the same coverflow chosen above. At either end it
            // finds no neighbour and the camera stays where it is.
            ScrollTo(-direction);
        }

        private void NavigateHorizontal(int direction, KeyModifiers mod = KeyModifiers.None)
        {
            if (!HasCurrentCoverflow())
            {
                return;
            }

            // When the activated item belongs to another coverflow, the first horizontal press
            // only activates the newest item of the current coverflow and does not move.
            if (!_currentCoverflowsContainer.CurrentCoverflow.Items.Contains(_lastActivatedItem))
            {
                switch (mod)
                {
                    case KeyModifiers.None:
                        SelectLatestInCoverflowExclusive(_currentCoverflowsContainer.CurrentCoverflow, mod);
                        return;
                    case KeyModifiers.Ctrl:
                        ActivateLatestInCoverflow(_currentCoverflowsContainer.CurrentCoverflow);
                        return;
                    case KeyModifiers.Shift:
                        ActivateLatestInCoverflow(_currentCoverflowsContainer.CurrentCoverflow);
                        SelectFromInitialItemTo(_lastActivatedItem);
                        return;
                    default:
                        return;
                }
            }
            var list = _currentCoverflowsContainer.CurrentCoverflow.Items.ToList();

            var index = list.IndexOf(_lastActivatedItem);
            // The new index is clamped to the item range. For example, with 5 items and index 4,
            // direction +1 gives 5, which is clamped back to 4.
            index = index + direction;
            if (index < 0)
            {
                index = 0;
            }
            if (index >= list.Count)
            {
                index = list.Count - 1;
            }

            switch (mod)
            {
                case KeyModifiers.None:
                    SelectElementInCoverflowExclusive(_currentCoverflowsContainer.CurrentCoverflow, index, mod);
                    return;
                case KeyModifiers.Ctrl:
                    ActivateElementInCoverflow(_currentCoverflowsContainer.CurrentCoverflow, index);
                    return;
                case KeyModifiers.Shift:
                    ActivateElementInCoverflow(_currentCoverflowsContainer.CurrentCoverflow, index);
                    SelectFromInitialItemTo(_lastActivatedItem);
                    return;
            }
        }

        /// <summary>
        /// Items is assumed to be ordered oldest to newest by the callers. An empty coverflow gives
        /// index -1, which the next method rejects.
        /// </summary>
        private void ActivateLatestInCoverflow(ICoverflowViewModel cvm)
        {
            if (cvm == null || cvm.Items == null)
            {
                return;
            }

            ActivateElementInCoverflow(cvm, cvm.Items.Count() - 1);
        }

        /// <summary>
        /// Hover state moves from the previously activated item to the new one. FlowStackIfNeeded
        /// is then called on the new item.
        /// </summary>
        private void ActivateElementInCoverflow(ICoverflowViewModel cvm, int index)
        {
            if (cvm == null || index < 0)
            {
                return;
            }

            // Only negative indices are rejected above. An index at or past Items.Count makes
            // ElementAt throw.
            var item = cvm.Items.ElementAt(index);

            //previous active item
            if (_lastActivatedItem != null)
            {
                _lastActivatedItem.DoMouseLeaveBehaviour();
            }

            _lastActivatedItem = item;
            item.DoMouseEnterBehaviour();
            item.FlowStackIfNeeded();
        }

        /// <summary>
        /// Same hand-over as the index overload, for callers that already hold the item, such as a
        /// click.
        /// </summary>
        private void ActivateElementInCoverflow(ITimelineItemViewModelBase item)
        {
            //previous active item
            if (_lastActivatedItem != null)
            {
                _lastActivatedItem.DoMouseLeaveBehaviour();
            }

            _lastActivatedItem = item;
            item.DoMouseEnterBehaviour();
            item.FlowStackIfNeeded();
        }

        private void SelectLatestInCoverflowExclusive(ICoverflowViewModel cvm, KeyModifiers keyKeyModifier)
        {
            if (cvm == null || cvm.Items == null)
            {
                return;
            }

            SelectElementInCoverflowExclusive(cvm, cvm.Items.Count() - 1, keyKeyModifier);
        }

        /// <summary>
        /// Clears the whole container's selection before activating and selecting, so exactly one
        /// item ends up selected if it is enabled.
        /// </summary>
        private void SelectElementInCoverflowExclusive(ICoverflowViewModel cvm, int index, KeyModifiers keyKeyModifier)
        {
            _currentCoverflowsContainer.DeselectAllItems();
            ActivateElementInCoverflow(cvm, index);
            SelectItem(_lastActivatedItem, keyKeyModifier);
        }

        /// <summary>
        /// When no coverflow is current yet, the first one in the view becomes current. This
        /// returns false only when the current view has no coverflows.
        /// </summary>
        private bool HasCurrentCoverflow()
        {
            if (_currentCoverflowsContainer.CurrentCoverflow == null)
            {
                if (_viewModel.Current.CoverflowsCount == 0) // set for first time to first element if available
                {
                    return false;
                }
                _currentCoverflowsContainer.CurrentCoverflow = _viewModel.Current.Coverflows.First();
            }
            return true;
        }

        /// <summary>
        /// The cursor is set through the view model, which the XAML presumably binds, and is not
        /// set on this control directly.
        /// </summary>
        private void OnItemMouseEnterEvent()
        {
            if (_viewModel != null)
            {
                _viewModel.TimelineCursor = Cursors.Hand;
            }
        }

        private void OnItemMouseLeaveEvent()
        {
            if (_viewModel != null)
            {
                _viewModel.TimelineCursor = null;
            }
        }

        /// <summary>
        /// Each container is paired with its mirror container right after InitializeComponent.
        /// </summary>
        private void InitializeTimelineContainer()
        {
            CoverflowsMediaContainer.MirrorContainer = CoverflowsMirrorMediaContainer;
            CoverflowsSessionContainer.MirrorContainer = CoverflowsMirrorSessionContainer;
        }

        /// <summary>
        /// Each time the control becomes visible it takes keyboard focus and forces media view.
        /// With a view model present, it also clears both selections and puts the camera back at
        /// the first coverflow.
        /// </summary>
        private void VisibleChangedEvent(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                Keyboard.Focus(this);

                if (!ViewMode.Equals(TimelineViewMode.MEDIA_VIEW))
                {
                    SetViewMode(TimelineViewMode.MEDIA_VIEW);
                }
                if (_viewModel != null)
                {
                    _viewModel.TimelineMediaViewModel.DeselectAll();
                    _viewModel.TimelineSessionViewModel.DeselectAll();
                    ResetCamera();
                }
            }
        }

        /// <summary>
        /// Must stay the exact mirror of RegisterAllEventHandlers, or a replaced view model keeps
        /// calling into this control.
        /// </summary>
        private void UnregisterAllEventHandlers()
        {
            UnregisterVmEventhandlers();

            _viewModel.SwitchPatientSessionViewAction -= OnSwitchPatientSessionsViewAction;
            _viewModel.TimelineMediaViewModel.CoverflowStructureChanged -= CoverflowsMediaContainer.RequestVisualItemsRefresh;
            _viewModel.TimelineSessionViewModel.CoverflowStructureChanged -= CoverflowsSessionContainer.RequestVisualItemsRefresh;
            _viewModel.TimelineSessionViewModel.SwitchBackToMediaViewEvent -= OnSwitchPatientSessionsViewAction;
            _viewModel.TimelineSessionViewModel.UpdateFixedSessionSummaryEvent -= OnUpdateFixedSessionSummaryEvent;
            _viewModel.TimelineSessionViewModel.ReleaseSessionSummaryEvent -= OnReleaseSessionSummaryEvent;
        }

        private void RegisterAllEventHandlers()
        {
            RegisterVmEventHandlers();

            _viewModel.SwitchPatientSessionViewAction += OnSwitchPatientSessionsViewAction;
            _viewModel.TimelineMediaViewModel.CoverflowStructureChanged += CoverflowsMediaContainer.RequestVisualItemsRefresh;
            _viewModel.TimelineSessionViewModel.CoverflowStructureChanged += CoverflowsSessionContainer.RequestVisualItemsRefresh;
            _viewModel.TimelineSessionViewModel.SwitchBackToMediaViewEvent += OnSwitchPatientSessionsViewAction;
            _viewModel.TimelineSessionViewModel.UpdateFixedSessionSummaryEvent += OnUpdateFixedSessionSummaryEvent;
            _viewModel.TimelineSessionViewModel.ReleaseSessionSummaryEvent += OnReleaseSessionSummaryEvent;
        }

        /// <summary>
        /// setData false leaves both containers' Data in place, which SetViewMode relies on. The
        /// container-level handlers are removed from whichever container is current at the time of
        /// the call.
        /// </summary>
        private void UnregisterVmEventhandlers(bool setData = true)
        {
            _viewModel.Current.SelectedItems.CollectionChanged -= OnSelectedItemsCollectionChanged;
            _viewModel.Current.CoverflowStructureChanged -= SetCarpetGeometry;
            _viewModel.Current.CoverflowStructureChanged -= _currentCoverflowsContainer.RequestVisualItemsRefresh;
            var vm = _viewModel.Current as TimelineMediaViewModel;
            if (vm != null)
            {
                vm.BrushesUpdated -= ViewModelOnBrushesUpdated;
            }
            if (setData)
            {
                CoverflowsMediaContainer.Data = null;
                CoverflowsSessionContainer.Data = null;
            }
            _currentCoverflowsContainer.ShowMediaSummaryEvent -= ShowMediaSummary;
            _currentCoverflowsContainer.HideMediaSummaryEvent -= HideMediaSummary;
            _currentCoverflowsContainer.FixMediaSummaryEvent -= FixMediaSummary;
            _currentCoverflowsContainer.ImageMouseDownEvent -= ImageItemMouseDown;
        }

        /// <summary>
        /// Subscribes to the Current view only, so SetViewMode has to re-run this after the view
        /// model switches its current view.
        /// </summary>
        private void RegisterVmEventHandlers(bool setData = true)
        {
            _viewModel.Current.CoverflowStructureChanged += SetCarpetGeometry;
            _viewModel.Current.SelectedItems.CollectionChanged += OnSelectedItemsCollectionChanged;
            _viewModel.Current.CoverflowStructureChanged += _currentCoverflowsContainer.RequestVisualItemsRefresh;
            var vm = _viewModel.Current as TimelineMediaViewModel;
            if (vm != null)
            {
                vm.BrushesUpdated += ViewModelOnBrushesUpdated;
            }
            if (setData)
            {
                // Both containers get their data at once, so switching views only changes
                // visibility and does not reload either container.
                CoverflowsMediaContainer.Data = _viewModel.TimelineMediaViewModel.Coverflows;
                CoverflowsSessionContainer.Data = _viewModel.TimelineSessionViewModel.Coverflows;
            }
            CoverflowsMediaContainer.ImageRepository = _viewModel.TimelineMediaViewModel.ImageRepository;
            CoverflowsSessionContainer.ImageRepository = _viewModel.TimelineSessionViewModel.ImageRepository;

            // Summary and mouse-down events only come from the active container. The hidden one
            // stays unsubscribed.
            _currentCoverflowsContainer.ShowMediaSummaryEvent += ShowMediaSummary;
            _currentCoverflowsContainer.HideMediaSummaryEvent += HideMediaSummary;
            _currentCoverflowsContainer.FixMediaSummaryEvent += FixMediaSummary;
            _currentCoverflowsContainer.ImageMouseDownEvent += ImageItemMouseDown;
        }

        /// <summary>
        /// INITIAL matches neither branch and leaves the view model's current view unchanged.
        /// </summary>
        private void SetCurrentViewModelView()
        {
            if (_viewModel == null)
            {
                return;
            }
            if (ViewMode.Equals(TimelineViewMode.MEDIA_VIEW))
            {
                _viewModel.SetMediaViewAsCurrent();
            }
            else if (ViewMode.Equals(TimelineViewMode.SESSION_VIEW))
            {
                _viewModel.SetSessionViewAsCurrent();
            }
        }

        /// <summary>
        /// New brushes on the media view refresh the preview images of the active container.
        /// </summary>
        private void ViewModelOnBrushesUpdated(object sender, EventArgs eventArgs)
        {
            _currentCoverflowsContainer.RequestPreviewImagesUpdate();
        }

        /// <summary>
        /// Builds the floor as a quad from z = -50 to the last coverflow. With 4 coverflows the far
        /// edge is 10 + 20·3 = 70; with none it is -11.
        /// </summary>
        private void SetCarpetGeometry()
        {
            var backEdge = ViewModel.Current.CoverflowsCount > 0
                ? GetCoverflowCoordinateForPosition(ViewModel.Current.CoverflowsCount - 1)
                : CAMERA_BORDER_CARPET_START_UP;

            CarpetGeometry.Positions = new Point3DCollection
            {
                new Point3D(BORDER_CARPET_WIDTH / 2, 0, BORDER_CARPET_START_UP),
                new Point3D(BORDER_CARPET_WIDTH / 2, 0, backEdge),
                new Point3D(-(BORDER_CARPET_WIDTH / 2), 0, backEdge),
                new Point3D(-(BORDER_CARPET_WIDTH / 2), 0, BORDER_CARPET_START_UP)
            };
        }

        /// <summary>
        /// Session selections never reach the workstation list. Only the media view syncs it.
        /// </summary>
        private void OnSelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            if (ViewMode.Equals(TimelineViewMode.MEDIA_VIEW))
            {
                SynchronizeWorkstationItems();
            }
        }

        /// <summary>
        /// Every change re-syncs the workstation list and re-raises SelectedItemsChanged with the
        /// projected selection. An empty selection also releases and hides the summary preview.
        /// </summary>
        private void SynchronizeWorkstationItems()
        {
            _sync.Synchronize(this._viewModel.Current.SelectedItems);
            SelectedItemsChanged(this, new FenterixValueEventArgs<IEnumerable<IMediaSummaryContainer>>(SelectedItems));

            if (!SelectedItems.Any())
            {
                ReleaseMediaSummary();
                HideMediaSummary();
            }
        }

        /// <summary>
        /// Requests coalesce. While a callback is pending, later calls only replace the target, and
        /// ScrollTo(int) keeps computing from the unchanged CurrentCoverflow. So several quick
        /// wheel notches before the idle callback end in a single step.
        /// </summary>
        private void MarkForScrolling(ICoverflowViewModel coverflow)
        {
            if (_scrollingTargetCoverflow != null)
            {
                _scrollingTargetCoverflow = coverflow;
                return;
            }
            _scrollingTargetCoverflow = coverflow;

            // nach dem Rest aktivieren damit die manchmal auftretenden Errors 'HelixTest' verhindert werden -> gross debugging
            Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(ScrollTo));
        }

        /// <summary>
        /// Runs once per queued request at idle priority. Clearing the target afterwards allows the
        /// next request to queue a new callback.
        /// </summary>
        private void ScrollTo()
        {
            OverwriteCurrentCoverflow(_scrollingTargetCoverflow);
            MoveCameraAndSpotlightsToSpecificDate(_scrollingTargetCoverflow.TimelinePosition, true);
            _scrollingTargetCoverflow = null;
        }

        private void OnNavigation(object sender, RoutedEventArgs e)
        {
            // Only navigation raised by a CoverflowControl is handled. The camera is moved before
            // the current coverflow is replaced.
            var cfc = e.OriginalSource as CoverflowControl;
            if (cfc == null)
            {
                return;
            }
            MoveCameraAndSpotlightsToSpecificDate(cfc.Data.TimelinePosition, true);
            OverwriteCurrentCoverflow(cfc.Data);
        }

        /// <summary>
        /// A click on another coverflow only scrolls there. A click on a stacked image in the
        /// current coverflow unfolds the stack. Only a click on an enabled, unstacked image in the
        /// current coverflow changes activation and selection.
        /// </summary>
        private void HandleClickEvent(ImageItemInteractionEventArgs e)
        {
            if (e.ImagePresenterControl == null)
            {
                return;
            }

            var targetCoverflowViewModel = _currentCoverflowsContainer.Data.FirstOrDefault(c => c.Items.Contains(e.TimelineItemViewModel));
            var targetCoverflowControl = _currentCoverflowsContainer.Children.FirstOrDefault(cfc => cfc.Data == targetCoverflowViewModel);

            if (targetCoverflowViewModel == null || targetCoverflowControl == null)
            {
                return;
            }

            if (targetCoverflowViewModel != _currentCoverflowsContainer.CurrentCoverflow)
            {
                MarkForScrolling(targetCoverflowViewModel);
            }
            else if (targetCoverflowViewModel == _currentCoverflowsContainer.CurrentCoverflow &&
                     targetCoverflowControl.IsInStack(e.ImagePresenterControl))
            {
                targetCoverflowControl.FlowStackIfNeeded(e.ImagePresenterControl);
            }
                // initial Selection bzw Activation
            else if (e.ImagePresenterControl.Data.IsEnabled && 
                     targetCoverflowViewModel == _currentCoverflowsContainer.CurrentCoverflow &&
                     !targetCoverflowControl.IsInStack(e.ImagePresenterControl))
            {
                if (_currentCoverflowsContainer.IsMultiSelect)
                {
                    //Toggle Selection
                    if (e.KeyKeyModifier == KeyModifiers.Ctrl)
                    {
                        SelectItem(e.TimelineItemViewModel, e.KeyKeyModifier, true);
                        return;
                    }
                    //Extend selection logic: use SelectionRange for date range Selection: therefore reference with _initalSelectedItem
                    else if (e.KeyKeyModifier == KeyModifiers.Shift)
                    {
                        SelectFromInitialItemTo(e.TimelineItemViewModel);
                        return;
                    }
                }
                // A plain click makes this item the anchor for later Shift range selection and
                // selects it alone.
                _initialSelectedItem = e.TimelineItemViewModel;
                ActivateElementInCoverflow(e.TimelineItemViewModel);
                e.TimelineItemViewModel.SelectExclusive();
            }
        }

        /// <summary>
        /// Selects every enabled item between the anchor and the given item in the container's
        /// display order and deselects any other selected item. Without an anchor, the newest item
        /// of the first coverflow in the container is used.
        /// </summary>
        private void SelectFromInitialItemTo(ITimelineItemViewModelBase to)
        {
            // Wenn noch kein InitialItem selected wurde -> erstes bzw. letztes Item von akt. Coverflow als InitialItem definieren
            if (_initialSelectedItem == null)
            {
                var cvmInitial = _currentCoverflowsContainer.Data.FirstOrDefault();
                if (cvmInitial != null)
                {
                    _initialSelectedItem = cvmInitial.Items.LastOrDefault();
                }

                if (_initialSelectedItem == null)
                {
                    return;
                }
            }
            // SelectionRange aus initialSelected und selected berechnen
            ITimelineItemViewModelBase from = _initialSelectedItem; 
            // Swaps so that from holds the later DateTimeToSortBy. The range is then walked from
            // later to earlier items.
            if (from.DateTimeToSortBy < to.DateTimeToSortBy)
            {
                var temp = from;
                from = to;
                to = temp;
            }
            // Each coverflow's items are reversed, so within a coverflow the flattened list runs
            // from the newest item to the oldest.
            var list = _currentCoverflowsContainer.Data.SelectMany(i => i.Items.Reverse()).ToList();

            // If from is not in this container, SkipWhile skips every item and the range is empty,
            // so the next step deselects all selected items.
            var newSelectionrange = list.SkipWhile(i => i != from).TakeUntil(i => i == to).ToList();

            // reset all
            list.Where(i => i.IsSelected).Except(newSelectionrange).ForEach(i => i.IsSelected = false);
            
            //set new Selection range
            newSelectionrange.Where(i => i.IsEnabled).ForEach(i => i.IsSelected = true);
        }

        #endregion

        #region Window/Control Events

        /// <summary>
        /// The workstation opens on load only when something is already selected.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            UpdateWorkstationState(false);
        }

        private void OnCoverflowCollectionChanged(object sender, EventArgs e)
        {
            SyncVisualControlsWithData();
        }

        private void OnSwitchPatientSessionsViewAction()
        {
            // Requests are ignored while a switch animation is running or when the view model
            // refuses the session view, so a fast second request cannot start a second rotation.
            if (_timelineSwitchAnimationPlaying || !_viewModel.CanSwitchToSessionView())
            {
                return;
            }

            StartChangingViewModeAction();
            if (ViewMode.Equals(TimelineViewMode.MEDIA_VIEW))
            {
                // Going from media to session rotates clockwise, and the way back rotates
                // counter-clockwise.
                _timelineSwitchAnimation.IsClockwise = true;
            }
            else
            {
                _timelineSwitchAnimation.IsClockwise = false;
            }

            _timelineSwitchAnimationPlaying = true;
            _timelineSwitchAnimation.Play();
        }
        
        /// <summary>
        /// Called by the rotation animation part way through, through PatientSessionSwitchAction.
        /// It only toggles between the two real modes; INITIAL is left as it is.
        /// </summary>
        private void OnSwitchCurrentViewMode()
        {
            if (ViewMode.Equals(TimelineViewMode.MEDIA_VIEW))
            {
                SetViewMode(TimelineViewMode.SESSION_VIEW);
            }
            else if (ViewMode.Equals(TimelineViewMode.SESSION_VIEW))
            {
                SetViewMode(TimelineViewMode.MEDIA_VIEW);
            }
        }

        /// <summary>
        /// Order matters. Handlers are detached from the old container and old Current before
        /// ViewMode changes both, then attached to the new ones, and the floor and camera are set
        /// for the new view's coverflow count.
        /// </summary>
        private void SetViewMode(TimelineViewMode viewMode)
        {
            UnregisterVmEventhandlers(false);
            ViewMode = viewMode;
            RegisterVmEventHandlers(false);
            SetCarpetGeometry();
            ResetCamera();
        }
        
        /// <summary>
        /// Jumps straight to index 0 without animation and makes the first coverflow current, or
        /// none if the container is empty.
        /// </summary>
        private void ResetCamera()
        {
            MoveCameraAndSpotlightsToSpecificDate(0, false);
            _currentCoverflowsContainer.CurrentCoverflow = _currentCoverflowsContainer.Data.FirstOrDefault();
        }

        /// <summary>
        /// Runs when the rotation finishes. It clears the selection of the view that was left,
        /// syncs the workstation to the new view's selection, redraws the container and allows
        /// further switches.
        /// </summary>
        private void OnSwitchAnimationCompleted()
        {
            _viewModel.Other.DeselectAll();
            SynchronizeWorkstationItems();
            _currentCoverflowsContainer.RequestVisualItemsRefresh();
            _timelineSwitchAnimationPlaying = false;
        }

        /// <summary>
        /// A plain mouse up on the viewport cancels a pending drag.
        /// </summary>
        private void ViewportOnMouseUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            _imageDataToDrag.Clear();
            _isDragging = false;
        }

        #endregion

        #region Drag&DropInteraction

        private void UpdateWorkstationState(bool isDragAndDrop)
        {
            // Uses the non-short-circuit |, so both conditions are evaluated. The workstation
            // opens when something is selected or a drag is starting.
            if (_viewModel != null && (_viewModel.Current.SelectedItems.Count > 0 | isDragAndDrop))
            {
                IsWorkstationOpen = true;
            }
            else
            {
                IsWorkstationOpen = false;
            }
        }

        private void TimelineSceneFinishDragInteraction()
        {
            // Releases capture only if this control holds it, the capture that
            // InitializeImageDragging took.
            if (Equals(Mouse.Captured))
            {
                Mouse.Capture(null);
                Console.WriteLine("Mouse.Capture(null)     _imageDataToDrag.Clear()      _isDragging = false");
            }
            _isDragging = false;
            _imageDataToDrag.Clear();
        }

        private void ViewportMouseMoveAfterImageMouseDown(MouseEventArgs e)
        {
            var currentPosition = e.GetPosition(Application.Current.MainWindow);
            var positionDelta = MousePositionWhenClickedOnImage - currentPosition;
            if (!_isDragging && e.LeftButton == MouseButtonState.Pressed && _imageDataToDrag.IsNotNullOrEmpty())
            {
                // Starts only once the pointer has left the system minimum-drag rectangle. With a
                // 4×4 minimum, a movement of (3, 2) or exactly (4, 4) stays inside, while (5, 0)
                // starts the drag.
                if (!new Rect(0, 0, SystemParameters.MinimumHorizontalDragDistance, SystemParameters.MinimumVerticalDragDistance).Contains(new Point(Math.Abs(positionDelta.X), Math.Abs(positionDelta.Y))))
                {
                    _isDragging = true;
                    InitializeDragDrop();
                }
            }
        }

        /// <summary>
        /// DoDragDrop blocks until the drop ends. Setup before it and cleanup after it therefore
        /// bracket the whole drag, including the GiveFeedback subscription, which exists only for
        /// this drag.
        /// </summary>
        private void InitializeDragDrop()
        {
            var stopWatch = new Stopwatch();
            stopWatch.Start();

            // Capture is released before the drag starts, because DoDragDrop takes over mouse
            // input for the drag.
            if (Equals(Mouse.Captured, this))
            {
                Mouse.Capture(null);
                Console.WriteLine("Mouse.Capture(null)     _imageDataToDrag.Clear()      _isDragging = false");
            }
            Console.WriteLine("InitializeDragDrop");
            if (_imageDataToDrag.Count == 0)
            {
                _isDragging = false;
                return;
            }

            // long time for first drag
            _cursorWithDragImage = CustomCursorPreparer.GetCustomCursor(_imageDataToDrag.First().BrushWithoutBorder, new Size(150, 150), _imageDataToDrag.Count);
            UpdateWorkstationState(true);

            GiveFeedback += GiveFeedbackWhenDragging;

            // Only media items go into the payload, as summaries in the "ImageData" format that
            // OnDrop checks. Session items in the list add nothing.
            var dragData = new DataObject("ImageData", _imageDataToDrag.Where(i => i is TimelineMediaItemViewModel).Select(i => ((TimelineMediaItemViewModel)i).ToMediaSummary()).ToList());

            // Reset right before the blocking call, so only an OnDrop during this drag can set it.
            _isLocalDrop = false;
            var result = DragDrop.DoDragDrop(this, dragData, DragDropEffects.Move);

            stopWatch.Stop();
            Console.WriteLine("CustomCursorPreparer: " + stopWatch.ElapsedMilliseconds);

            // After a drop on another target: a Move deselects the dragged items and empties the
            // list, and a Copy of a single item keeps it selected. The workstation then reflects
            // whatever is still selected.
            if (!_isLocalDrop)
            {
                if (result == DragDropEffects.Move && _imageDataToDrag.Count > 0)
                {
                    foreach (var item in _imageDataToDrag)
                    {
                        item.IsSelected = false;
                    }
                    _imageDataToDrag.Clear();
                }
                if (result == DragDropEffects.Copy && _imageDataToDrag.Count == 1)
                {
                    _imageDataToDrag[0].IsSelected = true;
                }
                IsWorkstationOpen = _viewModel.Current.SelectedItems.Count != 0;
            }

            _givesCustomFeedback = false;
            GiveFeedback -= GiveFeedbackWhenDragging;
        }

        private void GiveFeedbackWhenDragging(object sender, GiveFeedbackEventArgs e)
        {
            var isDragTargetValid = e.Effects != DragDropEffects.None;

            Console.WriteLine(e.Effects + " " + e.UseDefaultCursors);
            // Changes the cursor only when the target's validity flips, not on every feedback
            // event. Marking the event handled keeps the system from putting the default drag
            // cursors back.
            if (_givesCustomFeedback != isDragTargetValid)
            {
                _givesCustomFeedback = isDragTargetValid;

                if (_givesCustomFeedback)
                {
                    Mouse.SetCursor(Cursors.Arrow);
                    Mouse.SetCursor(_cursorWithDragImage);
                }
                else
                {
                    Mouse.SetCursor(Cursors.No);
                    Mouse.SetCursor(CustomCursors.NotAllowedInteraction);
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Only image presenters in media view can start a drag. Session items never fill the drag
        /// list.
        /// </summary>
        private void ImageItemMouseDown(object sender, ImageItemInteractionEventArgs e)
        {
            if (sender is ImagePresenterControl)
            {
                var imagePresenterControl = sender as ImagePresenterControl;
                if (ViewMode.Equals(TimelineViewMode.MEDIA_VIEW))
                {
                    InitializeImageDragging(imagePresenterControl);
                }
            }
        }

        /// <summary>
        /// Disabled items are ignored. Every modifier except Shift moves the range anchor to this
        /// item, so a Shift extension keeps its original start.
        /// </summary>
        private void SelectItem(ITimelineItemViewModelBase item, KeyModifiers keyKeyModifier, bool invertSelection = false)
        {
            if (item.IsEnabled)
            {
                item.IsSelected = invertSelection ? !item.IsSelected : true;
                if (keyKeyModifier != KeyModifiers.Shift)
                {
                    _initialSelectedItem = item;
                }
                item.FlowStackIfNeeded();
            }
        }

        /// <summary>
        /// Pressing a selected image drags the whole current selection, and pressing an unselected
        /// one drags only that image. The mouse is captured so later moves and the release reach
        /// this control.
        /// </summary>
        private void InitializeImageDragging(ImagePresenterControl presenter)
        {
            if (!presenter.Data.IsEnabled)
            {
                return;
            }

            _imageDataToDrag.Clear();

            if (presenter.IsSelected)
            {
                foreach (var item in _viewModel.Current.SelectedItems)
                {
                    _imageDataToDrag.Add(item);
                }
            }
            else
            {
                _imageDataToDrag.Add(presenter.Data);
            }
            MousePositionWhenClickedOnImage = presenter.MousePositionWhenClicked;
            _isDragging = false;

            if (!Equals(Mouse.Captured, this))
            {
                Mouse.Capture(this, CaptureMode.Element);
                Console.WriteLine("Mouse.Capture(this, CaptureMode.Element);");
            }
        }

        #endregion

        #region ViewportChildrenManipulation

        /// <summary>
        /// Only call this method from Dispatcher thread!
        /// </summary>
        private void SyncVisualControlsWithData()
        {
            if (Viewport == null)
            {
                return;
            }

            // Removes the visuals queued by the previous call, so each visual leaves the viewport
            // one sync later than when it was found.
            foreach (var visual3D in _listWithObjectsToRemove)
            {
                Viewport.Children.Remove(visual3D);
            }
            _listWithObjectsToRemove.Clear();

            SynchronizeCameraPositionWithCarpetEdgeOnStartup();

            if (_viewModel.Current.CoverflowsCount > 0)
            {
                // A current coverflow that is no longer in the data is dropped. If it still
                // exists, the camera jumps to it without animation.
                if (!_viewModel.Current.Coverflows.Contains(_currentCoverflowsContainer.CurrentCoverflow))
                {
                    _currentCoverflowsContainer.CurrentCoverflow = null;
                }

                if (_currentCoverflowsContainer.CurrentCoverflow != null)
                {
                    var cfc = _currentCoverflowsContainer.Children.FirstOrDefault(e => e.Data == _currentCoverflowsContainer.CurrentCoverflow);
                    if (cfc != null)
                    {
                        MoveCameraAndSpotlightsToSpecificDate(cfc.Data.TimelinePosition, false);
                    }
                }
                _timelineMarkDictionary.Clear();
            }

            // Queues for the next call every viewport child except the fixed snapshot, the floor,
            // the active container and the light.
            var visualsToRemove = Viewport.Children.Where(visual3D => !_constantViewportItems.Contains(visual3D) && !visual3D.Equals(Carpet) &&
                                                          !visual3D.Equals(_currentCoverflowsContainer) && !visual3D.Equals(Light));
            foreach (var visual3D in visualsToRemove)
            {
                _listWithObjectsToRemove.Add(visual3D);
            }
            Focus();
        }

        #endregion

        #region CameraMovement

        /// <summary>
        /// Stops any running camera animation and puts the camera at the floor's start edge at z =
        /// -11. The fade animatable is kept at the same position.
        /// </summary>
        private void SynchronizeCameraPositionWithCarpetEdgeOnStartup()
        {
            // Clearing the animation first is required, because an active animation would override
            // the local Position value set below.
            Camera.BeginAnimation(ProjectionCamera.PositionProperty, null);
            _fadeOutAnimatable.BeginAnimation(FadeOutAnimatable.PositionProperty, null);

            Camera.Position = new Point3D(Camera.Position.X, Camera.Position.Y, CAMERA_BORDER_CARPET_START_UP);
            _fadeOutAnimatable.Position = Camera.Position;
        }

        private void OverwriteCurrentCoverflow(ICoverflowViewModel newControl)
        {
            _currentCoverflowsContainer.CurrentCoverflow = newControl;
        }

        /// <summary>
        /// The camera sits 20 units in front of the target coverflow, and the floor highlight sits
        /// two coverflows ahead. For example, with 4 coverflows and position 0: back edge 70, floor
        /// length 120, highlight start (50 + 50) / 120 ≈ 0.833, end ≈ 0.967, camera z = -10, light
        /// z = -17 and 2 units higher.
        /// </summary>
        private void MoveCameraAndSpotlightsToSpecificDate(int position, bool withAnimation)
        {
            var backEdge = ViewModel.Current.CoverflowsCount > 0
                ? GetCoverflowCoordinateForPosition(ViewModel.Current.CoverflowsCount - 1)
                : CAMERA_BORDER_CARPET_START_UP;

            var spotLightPositionIn3D = GetCoverflowCoordinateForPosition(position + 2);

            var relativeLengthOfCarpet = backEdge - BORDER_CARPET_START_UP;

            var gradientStopBeginValue = (spotLightPositionIn3D - BORDER_CARPET_START_UP) / relativeLengthOfCarpet;
            var gradientStopEndValue = gradientStopBeginValue + 16 / relativeLengthOfCarpet;

            var cameraPositionIn3D = GetCoverflowCoordinateForPosition(position);
            var newPosition = new Point3D(Camera.Position.X, Camera.Position.Y, cameraPositionIn3D - DISTANCE_BETWEEN_ITEMS);
            var newLightPosition = new Point3D(Camera.Position.X, Camera.Position.Y + 2, cameraPositionIn3D - DISTANCE_BETWEEN_ITEMS - 7);

            // Without animation, every running animation is cleared first, because an active
            // animation would hide the local values assigned here.
            if (!withAnimation)
            {
                BeginAnimation(LightPositionProperty, null);
                BeginAnimation(LightPositionNextCoverflowProperty, null);
                Camera.BeginAnimation(ProjectionCamera.PositionProperty, null);
                CarpetGradientStopBegin.BeginAnimation(GradientStop.OffsetProperty, null);
                CarpetGradientStopEnd.BeginAnimation(GradientStop.OffsetProperty, null);
                _fadeOutAnimatable.BeginAnimation(FadeOutAnimatable.PositionProperty, null);

                LightPosition = newLightPosition;
                LightPositionNextCoverflow = newLightPosition;
                Camera.Position = newPosition;
                CarpetGradientStopBegin.Offset = gradientStopBeginValue;
                CarpetGradientStopEnd.Offset = gradientStopEndValue;
                _fadeOutAnimatable.Position = newPosition;
            }
            else
            {
                // The camera, the fade animatable and both gradient stops move over 1 second. The
                // two light animations take 0.5 seconds. All of them share one ease-out curve.
                var clockingUsingEasingFunction = new CircleEase
                {
                    EasingMode = EasingMode.EaseOut
                };

                var animation = new Point3DAnimation
                {
                    To = newPosition,
                    EasingFunction = clockingUsingEasingFunction,
                    Duration = TimeSpan.FromSeconds(1)
                };

                var animationLight = new Point3DAnimation
                {
                    To = newPosition,
                    EasingFunction = clockingUsingEasingFunction,
                    Duration = TimeSpan.FromSeconds(0.5),
                };

                var animationLightNextCoverflow = new Point3DAnimation
                {
                    EasingFunction = clockingUsingEasingFunction,
                    To = newLightPosition,
                    Duration = TimeSpan.FromSeconds(0.5)
                };

                var animationGradient1 = new DoubleAnimation
                {
                    EasingFunction = clockingUsingEasingFunction,
                    To = gradientStopBeginValue,
                    Duration = TimeSpan.FromSeconds(1)
                };

                var animationGradient2 = new DoubleAnimation
                {
                    EasingFunction = clockingUsingEasingFunction,
                    To = gradientStopEndValue,
                    Duration = TimeSpan.FromSeconds(1)
                };

                BeginAnimation(LightPositionProperty, animationLight);
                BeginAnimation(LightPositionNextCoverflowProperty, animationLightNextCoverflow);
                CarpetGradientStopBegin.BeginAnimation(GradientStop.OffsetProperty, animationGradient1);
                CarpetGradientStopEnd.BeginAnimation(GradientStop.OffsetProperty, animationGradient2);

                // Only the newest camera animation keeps the Completed handler. That handler turns
                // rendering back on.
                if (_lastAnimation != null)
                {
                    _lastAnimation.Completed -= PositionAnimationOnCompleted;
                }

                animation.Completed += PositionAnimationOnCompleted;
                _lastAnimation = animation;

                // The container's rendering stays suspended until the camera animation completes.
                _currentCoverflowsContainer.IsRenderingSuspended = true;
                Camera.BeginAnimation(ProjectionCamera.PositionProperty, animation);
                _fadeOutAnimatable.BeginAnimation(FadeOutAnimatable.PositionProperty, animation);
            }
        }

        private void PositionAnimationOnCompleted(object sender, EventArgs eventArgs)
        {
            _currentCoverflowsContainer.IsRenderingSuspended = false;
        }

        #endregion

        #region TouchInteraction

        /// <summary>
        /// A new touch clears any drag flag and records where the swipe started.
        /// </summary>
        private void UpdateTouchPosition(TouchPoint point)
        {
            _isDragging = false;
            _touchDownPositionOnScreen = point;
        }

        /// <summary>
        /// A touch that ends while an image drag is running is not treated as a swipe.
        /// </summary>
        private void ProcessTouchUpEvent(TouchPoint point)
        {
            if (_isDragging)
            {
                return;
            }
            _touchUpPositionOnScreen = point;

            if (HasMinDeltaForMovingToCoverflow())
            {
                MoveToCoverflowUsingTouchPositions();
            }
        }

        /// <summary>
        /// Throws FenterixMissingDataException when either point is missing. For example, a touch
        /// down at y = 100 and up at y = 140 gives 40, which is at least 30 and counts as a swipe.
        /// </summary>
        private bool HasMinDeltaForMovingToCoverflow()
        {
            if (_touchDownPositionOnScreen == null || _touchUpPositionOnScreen == null)
            {
                throw new FenterixMissingDataException("The touch down or touch up position is missing.");
            }

            return Math.Abs(_touchDownPositionOnScreen.Position.Y - _touchUpPositionOnScreen.Position.Y) >= TOUCH_SCROLL_DELTA;
        }

        private void MoveToCoverflowUsingTouchPositions()
        {
            // A downward swipe, where the down Y is smaller than the up Y, moves to the coverflow
            // at relative offset +1. An upward swipe moves to -1. At an end of the timeline
            // nothing happens and the points are kept.
            var nextCoverflow = GetTouchDirection() ? _viewModel.Current.TryGetCoverflowRelativeTo(_currentCoverflowsContainer.CurrentCoverflow, 1) : _viewModel.Current.TryGetCoverflowRelativeTo(_currentCoverflowsContainer.CurrentCoverflow, -1);
            if (nextCoverflow == null)
            {
                return;
            }

            MoveCameraAndSpotlightsToSpecificDate(nextCoverflow.TimelinePosition, true);
            OverwriteCurrentCoverflow(nextCoverflow);

            // Both points are cleared after a move, so the next swipe needs a fresh touch down.
            _touchUpPositionOnScreen = null;
            _touchDownPositionOnScreen = null;
        }

        private bool GetTouchDirection()
        {
            if (_touchDownPositionOnScreen == null || _touchUpPositionOnScreen == null)
            {
                throw new FenterixMissingDataException("The touch down or touch up position is missing.");
            }
            return _touchDownPositionOnScreen.Position.Y < _touchUpPositionOnScreen.Position.Y;
        }

        #endregion
        
        private void RootMouseDown(object sender, MouseButtonEventArgs e)
        {
            // double click on an enabled image
            var presenter = e.OriginalSource as ImagePresenterControl;
            // Only a double click on an enabled image activates it. Single clicks are handled
            // elsewhere.
            if (presenter != null && presenter.Data.IsEnabled && e.ClickCount == 2)
            {
                ActivateItem(presenter.Data);
            }
        }

        /// <summary>
        /// Clears the hand cursor first. A media item raises ItemActivated with its summary, and a
        /// session item asks the session view model to restore that session.
        /// </summary>
        private void ActivateItem(ITimelineItemViewModelBase item)
        {
            if (_viewModel != null)
            {
                _viewModel.TimelineCursor = null;
            }
            var vm = item as TimelineMediaItemViewModel;
            if (vm != null)
            {
                ItemActivated(this, new FenterixValueEventArgs<IMediaSummaryContainer>(vm.ToMediaSummary()));
            }
            else if (item is TimelineSessionItemViewModel)
            {
                ViewModel.TimelineSessionViewModel.RestoreSession(((TimelineSessionItemViewModel)item).MediaSessionSummary);
            }
        }

        #region MediaSummary

        private void OnUpdateFixedSessionSummaryEvent(object sender, FenterixValueEventArgs<MediaSessionSummary> e)
        {
            // Passes a fixed session summary from the session view model on to listeners as a Fix
            // action.
            RaiseEvent(new ShowMediaSummaryRoutedEventArgs(SummaryChangedEvent, ShowMediaSummaryRoutedEventArgs.MediaSummaryAction.Fix, e.Value));
        }

        private void OnReleaseSessionSummaryEvent()
        {
            ReleaseMediaSummary();
            HideMediaSummary();
        }

        /// <summary>
        ///     preview the MediaSummary of an ImageItem
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowMediaSummary(object sender, ImageItemHoverEventArgs e)
        {
            // Session items send their session summary. Any other item is cast to a media item and
            // sends its media summary container.
            var tvmSession = e.TimelineItemViewModel as TimelineSessionItemViewModel;
            if (tvmSession != null)
            {
                RaiseEvent(new ShowMediaSummaryRoutedEventArgs(SummaryChangedEvent, ShowMediaSummaryRoutedEventArgs.MediaSummaryAction.Show, tvmSession.MediaSessionSummary));
            }
            else
            {
                RaiseEvent(new ShowMediaSummaryRoutedEventArgs(SummaryChangedEvent, ShowMediaSummaryRoutedEventArgs.MediaSummaryAction.Show, ((TimelineMediaItemViewModel) e.TimelineItemViewModel).MediaSummaryContainer));
            }
        }

        /// <summary>
        ///     hides the MediaSummary
        /// </summary>
        private void HideMediaSummary()
        {
            // Hide carries no summary, only the action.
            RaiseEvent(new ShowMediaSummaryRoutedEventArgs(SummaryChangedEvent, ShowMediaSummaryRoutedEventArgs.MediaSummaryAction.Hide));
        }

        /// <summary>
        ///     sets the shown MediaSummary into an interaction mode
        ///     i.e. the button are interactable
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FixMediaSummary(object sender, FenterixItemSelectionChangedArgs<ITimelineItemViewModelBase> e)
        {
            // Uses the same session or media split as ShowMediaSummary, with the Fix action so
            // listeners switch the summary to its interactive state.
            var tvmSession = e.Item as TimelineSessionItemViewModel;
            if (tvmSession != null)
            {
                RaiseEvent(new ShowMediaSummaryRoutedEventArgs(SummaryChangedEvent, ShowMediaSummaryRoutedEventArgs.MediaSummaryAction.Fix, tvmSession.MediaSessionSummary));
            }
            else
            {
                RaiseEvent(new ShowMediaSummaryRoutedEventArgs(SummaryChangedEvent, ShowMediaSummaryRoutedEventArgs.MediaSummaryAction.Fix, ((TimelineMediaItemViewModel)e.Item).MediaSummaryContainer));
            }
        }

        /// <summary>
        ///     leaves interaction mode of the shown MediaSummary
        ///     make sure to hide it aswell first
        /// </summary>
        private void ReleaseMediaSummary()
        {
            // Release carries no summary. ViewMode changes, empty selections and session release
            // events all send it.
            RaiseEvent(new ShowMediaSummaryRoutedEventArgs(SummaryChangedEvent, ShowMediaSummaryRoutedEventArgs.MediaSummaryAction.Release));
        }

        #endregion
    }
}
