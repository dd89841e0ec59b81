/*
 * Keeps a set of dockable view models and shows each one as a docked panel, an auto-hidden overlay
 * adorner or a floating window, depending on the state of its view. Changes to Items are copied
 * into the auto-hide strip and open the matching presentation, and the CurrentItem property
 * decides which model is in the docked panel or the overlay. The isInternalChange flag lets the
 * host change CurrentItem itself without running its own change logic again. A thread-pool timer
 * closes the overlay after a delay, and class-level routed handlers for docked, float and size
 * events switch states as panels raise them. A static list of loaded hosts lets GetViewOwner find
 * the host that holds a given view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Docking.Events;
using Timer = System.Timers.Timer;

namespace VelnoLin.Shell.Docking
{
    [TemplatePart(Name = "PART_AutoHideHost", Type = typeof(ItemsControl))]
    [TemplatePart(Name = "PART_DockedHost", Type = typeof(ContentControl))]
    [TemplatePart(Name = "PART_ItemsHost", Type = typeof(Panel))]
    [TemplatePart(Name = "PART_FloatingPanel", Type = typeof(FloatingPanel))]
    public class DockHost
        : Control, IDockHost
    {
        #region dependency properties and assorted fields

        /// <summary>
        /// Side the host docks to, Left by default; Left and Right limit the overlay's width, while
        /// Top and Bottom limit its height.
        /// </summary>
        public static readonly DependencyProperty DockProperty;
        public static readonly DependencyProperty IndicateIsWindowOwnerProperty;
        public static readonly DependencyProperty DockItemHeaderTemplateProperty;
        public static readonly DependencyProperty CurrentItemProperty;
        public static readonly DependencyProperty FloatingPanelStyleProperty;
        /// <summary>
        /// Defaults to positive infinity, so the docked panel has no limit until a value is set;
        /// changes are passed on to the docked panel.
        /// </summary>
        public static readonly DependencyProperty MaxDockedItemSpaceProperty;
        /// <summary>
        /// Subtracted from the owner window's content size to cap the overlay, so it leaves room
        /// for the item strip; the default is 24.8.
        /// </summary>
        public static readonly DependencyProperty ItemsHostSizeProperty;

        /// <summary>
        /// Write key kept private so only this class can set HasCurrentItem; callers see the
        /// read-only HasCurrentItemProperty.
        /// </summary>
        private static readonly DependencyPropertyKey HasCurrentItemPropertyKey;

        public static readonly DependencyProperty HasCurrentItemProperty;

        private static readonly DependencyPropertyKey HasItemsPropertyKey;

        public static readonly DependencyProperty HasItemsProperty;

        #endregion

        #region private Properties

        /// <summary>
        /// Shared by all instances: Loaded adds a host and Unloaded removes it, so GetViewOwner
        /// only finds hosts that are in a loaded tree.
        /// </summary>
        private static List<DockHost> registeredInstances = new List<DockHost>();
        /// <summary>
        /// Backing list for Items; its CollectionChanged handler copies every change into
        /// AutoHideHost.Items and opens or tears down the matching presentation.
        /// </summary>
        private readonly ObservableCollection<IDockModel> items;
        /// <summary>
        /// A key is present exactly while its model has an open FloatingWindow; the HasCurrentItem
        /// recalculations leave such models out.
        /// </summary>
        private readonly Dictionary<IDockModel, FloatingWindow> floatingWindows;
        /// <summary>
        /// A System.Timers timer, so Elapsed runs on a thread-pool thread; at most one exists
        /// because CreateAutoHideViewTimer returns while this field is set.
        /// </summary>
        private Timer autoHidingViewTimer;
        /// <summary>
        /// While true, OnCurrentItemChanged returns at once, so setting CurrentItem from inside the
        /// host does not reopen or clean up panels.
        /// </summary>
        private bool isInternalChange;
        /// <summary>
        /// When set, the CurrentItem setter, docking, floating, lost-focus closing and ForceFocus
        /// all do nothing.
        /// </summary>
        private bool _isLocked;

        /// <summary>
        /// Gets or Sets the command to close the current actual visible FlaotingWindow
        /// </summary>
        private IFenterixUICommand CloseWindowCommand { get; set; }

        #endregion

        #region observable Properties

        /// <summary>
        /// Gets or sets the reference to the host control of the auto hide view items.
        /// </summary>
        private ItemsControl AutoHideHost { get; set; }

        /// <summary>
        /// Gets or sets the reference to the adorner that represents a floating panel.
        /// </summary>
        private FloatingPanelAdorner FloatingAdorner { get; set; }

        /// <summary>
        /// Gets or sets the reference to the adorner layer of the <see cref="DockHost"/>.
        /// </summary>
        private AdornerLayer Layer { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="FloatingPanel"/> used after docking a <see cref="IDockModel"/>.
        /// </summary>
        private FloatingPanel DockedFloatingPanel { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="ContentControl"/> that hosts <see cref="DockedFloatingPanel"/>.
        /// </summary>
        private ContentControl DockedHost { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="Panel"/> that hosts all docked items.
        /// </summary>
        private Panel ItemsHost { get; set; }

        /// <summary>
        /// Gets the floating windows by their dock models.
        /// </summary>
        private Dictionary<IDockModel, FloatingWindow> FloatingWindows
        {
            get { return floatingWindows; }
        }

        #endregion

        #region public Properties

        public Dock Dock
        {
            get { return (Dock)GetValue(DockProperty); }
            set { SetValue(DockProperty, value); }
        }

        public double MaxDockedItemSpace
        {
            get { return (double)GetValue(MaxDockedItemSpaceProperty); }
            set { SetValue(MaxDockedItemSpaceProperty, value); }
        }

        public double ItemsHostSize
        {
            get { return (double)GetValue(ItemsHostSizeProperty); }
            set { SetValue(ItemsHostSizeProperty, value); }
        }

        public bool IndicateIsWindowOwner
        {
            get { return (bool)GetValue(IndicateIsWindowOwnerProperty); }
            set { SetValue(IndicateIsWindowOwnerProperty, value); }
        }

        public DataTemplate DockItemHeaderTemplate
        {
            get { return (DataTemplate)GetValue(DockItemHeaderTemplateProperty); }
            set { SetValue(DockItemHeaderTemplateProperty, value); }
        }

        public ICollection<IDockModel> Items
        {
            get { return items; }
        }

        /// <summary>
        /// The lock check sits only in this CLR setter; bindings and direct SetValue calls reach
        /// the property without it.
        /// </summary>
        public IDockModel CurrentItem
        {
            get { return (IDockModel)GetValue(CurrentItemProperty); }
            set
            {
                // While locked, internal clears such as those in CloseAutoHideView are ignored
                // too, so CurrentItem keeps its value.
                if (!_isLocked)
                    SetValue(CurrentItemProperty, value);
            }
        }

        /// <summary>
        /// A plain field with no change notification, so bindings to IsLocked do not see later
        /// changes.
        /// </summary>
        public bool IsLocked
        {
            get { return _isLocked; }
            set { _isLocked = value; }
        }

        /// <summary>
        /// Set in two ways: most methods recompute it as any item whose content is visible and
        /// which has no floating window, while HandleCurrentItemChanged sets it to CurrentItem !=
        /// null; the last write wins.
        /// </summary>
        public bool HasCurrentItem
        {
            get { return (bool)GetValue(HasCurrentItemProperty); }
            private set { SetValue(HasCurrentItemPropertyKey, value); }
        }

        /// <summary>
        /// Recomputed at the end of every collection change.
        /// </summary>
        public bool HasItems
        {
            get { return (bool)GetValue(HasItemsProperty); }
            private set { SetValue(HasItemsPropertyKey, value); }
        }

        public Style FloatingPanelStyle
        {
            get { return (Style)GetValue(FloatingPanelStyleProperty); }
            set { SetValue(FloatingPanelStyleProperty, value); }
        }

        #endregion

        #region visible API

        /// <summary>
        /// Registers the properties and adds class handlers, so every instance receives Docked,
        /// Float and SizeChanged events that bubble up from its panels and items.
        /// </summary>
        static DockHost()
        {
            DockProperty = DependencyProperty.Register("Dock", typeof(Dock), typeof(DockHost),
                new PropertyMetadata(Dock.Left));
            IndicateIsWindowOwnerProperty = DependencyProperty.Register("IndicateIsWindowOwner", typeof(bool),
                typeof(DockHost), new PropertyMetadata(false));
            DockItemHeaderTemplateProperty = DependencyProperty.Register("DockItemHeaderTemplate",
                typeof(DataTemplate), typeof(DockHost), new PropertyMetadata(null));
            CurrentItemProperty = DependencyProperty.Register("CurrentItem", typeof(IDockModel), typeof(DockHost),
                new PropertyMetadata(null, HandleCurrentItemChanged));
            FloatingPanelStyleProperty = DependencyProperty.Register("FloatingPanelStyle", typeof(Style),
                typeof(DockHost), new PropertyMetadata(null, HandleFloatingPanelStyleChanged));
            MaxDockedItemSpaceProperty = DependencyProperty.Register("MaxDockedItemSpace", typeof(double),
                typeof(DockHost), new PropertyMetadata(double.PositiveInfinity, HandleMaxDockedItemSpaceChanged));
            ItemsHostSizeProperty = DependencyProperty.Register("ItemsHostSize", typeof(double), typeof(DockHost),
                new PropertyMetadata(24.8));
            HasCurrentItemPropertyKey = DependencyProperty.RegisterReadOnly("HasCurrentItem", typeof(bool),
                typeof(DockHost), new PropertyMetadata(false));
            HasCurrentItemProperty = HasCurrentItemPropertyKey.DependencyProperty;
            HasItemsPropertyKey = DependencyProperty.RegisterReadOnly("HasItems", typeof(bool), typeof(DockHost),
                new PropertyMetadata(false));
            HasItemsProperty = HasItemsPropertyKey.DependencyProperty;

            // Class handlers run before instance handlers for the same event on a DockHost.
            EventManager.RegisterClassHandler(typeof(DockHost), FloatingPanel.DockedEvent,
                new RoutedEventHandler(HandleDocked));
            EventManager.RegisterClassHandler(typeof(DockHost), FloatingPanel.FloatEvent,
                new FloatingEventHandler(HandleFloated));
            EventManager.RegisterClassHandler(typeof(DockHost), SizeChangedEvent,
                new SizeChangedEventHandler(HandleSizeChanged));
            // Makes the host look up its default style by its own type, so it needs a theme style
            // that holds the PART_ template parts.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DockHost),
                new FrameworkPropertyMetadata(typeof(DockHost)));
        }

        /// <summary>
        /// Gets the <see cref="DockHost"/> that is the owner of the given <paramref name="view"/>.
        /// </summary>
        /// <param name="view">The <see cref="IDockAbleViewCharacteristics"/> to get the owner of.</param>
        /// <returns>The <see cref="DockHost"/> that is the owner of <paramref name="view"/>.</returns>
        public static DockHost GetViewOwner(IDockAbleViewCharacteristics view)
        {
            // Linear search in registration order; returns the first host whose Items has a model
            // with the same View reference, or null when no loaded host holds it.
            return registeredInstances
                .FirstOrDefault(dockHost => dockHost.Items
                    .Any(dockModel => dockModel.View == view));
        }

        public DockHost()
        {
            // The collection is created and HasItems cleared before the handler is attached, so
            // the first change already sees an empty, initialised host.
            items = new ObservableCollection<IDockModel>();
            HasItems = false;
            floatingWindows = new Dictionary<IDockModel, FloatingWindow>();
            items.CollectionChanged += HandleCollectionChanged;
            // Loaded can fire more than once, for example after re-parenting, so the Contains
            // check keeps one entry per host.
            Loaded += (sender, args) => { if (!registeredInstances.Contains(this)) registeredInstances.Add(this); };
            Unloaded += (sender, args) => registeredInstances.Remove(this);
            // The command wraps HandleWindowClose; DockWindow and the floating windows close
            // models through it.
            CloseWindowCommand = new FenterixUICommand(HandleWindowClose);
        }

        /// <summary>
        /// Enables the control unless the command parameter is the lock flag set to true.
        /// </summary>
        /// <param name="commandParameter"></param>
        private void OnLockToolbar(object commandParameter)
        {
            // Any parameter that is not a bool counts as false and enables the control; a
            // parameter of true sets IsEnabled to false.
            var parameterbool = false;

            if (commandParameter is bool)
            {
                parameterbool = (bool)commandParameter;
            }

            var newValue = !parameterbool;
            IsEnabled = newValue;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A missing template part is replaced by a new control that is not in the visual tree,
            // so later code never meets a null host, although nothing it shows there appears on
            // screen.
            DockedHost = GetTemplateChild("PART_DockedHost") as ContentControl ?? new ContentControl();
            AutoHideHost = GetTemplateChild("PART_AutoHideHost") as ItemsControl ?? new ItemsControl();
            ItemsHost = GetTemplateChild("PART_ItemsHost") as Panel ?? new Canvas();
        }

        public void DockWindow(IDockModel dockModel)
        {
            // Closes the model's floating window through the command; a model without a window is
            // ignored by HandleWindowClose.
            if (CloseWindowCommand == null)
                return;
            if (CloseWindowCommand.CanExecute(dockModel))
                CloseWindowCommand.Execute(dockModel);
        }

        public void HighlightDock(IDockAbleViewCharacteristics view)
        {
            // Only concrete DockModel items are searched; nothing happens for docked views, for
            // the current item or for the model the overlay already shows.
            var dockModel = Items.OfType<DockModel>().FirstOrDefault(model => model.View == view);
            if (dockModel == null || dockModel.IsDocked || CurrentItem == dockModel)
                return;
            if (FloatingAdorner != null && FloatingAdorner.DataContext == dockModel)
                return;
            ShowAutoHiddenView(dockModel, true);
            // CreateAutoHideViewTimer keeps an existing timer, so this three-second delay only
            // applies when ShowAutoHiddenView leaves autoHidingViewTimer null, for example while
            // the mouse is captured.
            CreateAutoHideViewTimer(3000);
        }

        public void HideDockAbleView()
        {
            if (CurrentItem == null || CurrentItem.View == null)
                return;
            // A floating current view is moved to AutoHidden and its window closed before
            // CurrentItem is cleared.
            if (CurrentItem.View.CurrentState == DockAbleViewState.Floating)
            {
                CurrentItem.View.CurrentState = DockAbleViewState.AutoHidden;
                HandleWindowClose(CurrentItem);
            }
            // Unless locked, clearing CurrentItem runs OnCurrentItemChanged, which removes the
            // overlay if it showed the old item.
            CurrentItem = null;
        }

        internal static void HandleDocked(object sender, RoutedEventArgs args)
        {
            var dockHost = sender as DockHost;
            if (dockHost == null) return;
            DockModel dockModel;
            // The event comes either from a FloatingPanel (the docked panel or the overlay) or
            // from a DockHostItem in the strip; in both cases the model is the sender's
            // DataContext.
            var newdockedItem = args.OriginalSource as FloatingPanel;
            if (newdockedItem != null)
            {
                dockModel = newdockedItem.DataContext as DockModel;
            }
            else
            {
                var dockedItem = args.OriginalSource as DockHostItem;
                if (dockedItem == null) return;
                dockModel = dockedItem.DataContext as DockModel;
            }

            // Toggling before reading MinWidth means the docked host takes the view's minimum
            // width even when the view has just been switched to AutoHidden.
            dockHost.ToggleDockState(dockModel);
            if (dockModel?.View == null) return;
            dockHost.DockedHost.MinWidth = dockModel.View.MinWidth;
        }

        internal static void HandleFloated(object sender, FloatingEventArgs args)
        {
            // Marked handled before any checks, so a rejected float request still stops bubbling
            // to outer hosts.
            args.Handled = true;
            var dockHost = sender as DockHost;
            if (dockHost == null) return;
            var source = args.OriginalSource as Control;
            if (source == null) return;
            var dockModel = source.DataContext as DockModel;
            if (dockModel == null) return;
            if (!dockModel.IsFloatAble) return;
            dockModel.View.CurrentState = DockAbleViewState.Floating;
            // The position is the mouse in screen coordinates; ShowFloatingWindow adds args.Offset
            // to it to place the window's corner.
            dockHost.ShowFloatingWindow(dockModel, source.PointToScreen(Mouse.GetPosition(source)),
                new Size(dockModel.View.FloatingWidth, dockModel.View.FloatingHeight), args.Offset, args.IsDrag);
        }

        internal void CancelClosing()
        {
            // Only stops a pending auto-close; the overlay itself stays.
            CleanUpAutoHideViewTimer();
        }

        internal bool CanDockWindow(DockModel item)
        {
            // Returns false while locked; returns true when the item has no container in the
            // auto-hide strip; otherwise returns true only when the mouse is over that container.
            if (_isLocked)
                return false;

            var autoHide = AutoHideHost.ItemContainerGenerator
                            .ContainerFromItem(item) as FrameworkElement;
            if (autoHide == null)
                return true;

            Point autoHideRelativePosition = Mouse.GetPosition(autoHide);
            // InputHitTest returns null when the point lies outside the container or hits nothing
            // that can take input.
            return autoHide.InputHitTest(autoHideRelativePosition) != null;
        }

        public void HideAutoHiddenView(IDockModel item, bool delayClosing)
        {
            if (item == null) return;
            // Only auto-hidden views are closed here; other states are left to their own teardown.
            if (item.View.CurrentState != DockAbleViewState.AutoHidden) return;
            CleanUpAutoHideViewTimer();
            if (!delayClosing)
            {
                // Closing right away clears CurrentItem and the overlay; the delayed path leaves a
                // one-second timer to do the same.
                CloseAutoHideView();
            }
            else
            {
                CreateAutoHideViewTimer(1000);
            }
        }

        public void ShowAutoHiddenView(IDockModel item, bool animateContent)
        {
            // Stop only pauses the timer; the field stays set until CleanUpAutoHideViewTimer
            // disposes of it below.
            if (autoHidingViewTimer != null)
                autoHidingViewTimer.Stop();
            // Focus is taken so that OnLostKeyboardFocus can later close the overlay when the user
            // clicks elsewhere.
            if (!IsKeyboardFocusWithin)
                Focus();
            if (item == null)
                return;

            if (CurrentItem != null && item != CurrentItem)
            {
                // Clearing the previous item with the flag set skips OnCurrentItemChanged's
                // cleanup; HandleCurrentItemChanged still sets HasCurrentItem to false.
                isInternalChange = true;
                CurrentItem = null;
                isInternalChange = false;
            }

            // Only auto-hidden views get an overlay; for any other state the method stops after
            // clearing the previous item.
            if (item.View.CurrentState != DockAbleViewState.AutoHidden)
                return;

            // Removes the docked panel only if it shows this item, then any pending timer, then
            // the current overlay, so one overlay at most exists.
            CleanUpDockedPanel(item);
            CleanUpAutoHideViewTimer();
            CleanUpFloatingPanel();

            var window = Window.GetWindow(this);
            if (window == null) return;
            // The adorner goes on the layer above the window's first logical child, so the overlay
            // can cover the whole window content instead of just this host.
            UIElement contentPresenter =
                LogicalTreeHelper.GetChildren(window)
                    .OfType<UIElement>()
                    .FirstOrDefault();
            if (contentPresenter == null)
                return;

            // The offset lines the overlay's header up with the item's button in the strip.
            Point relativePosition = CalculateItemOffset(item);
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(contentPresenter);
            if (layer == null)
                return;
            Layer = layer;
            FloatingAdorner = new FloatingPanelAdorner(ItemsHost, this, item, relativePosition, FloatingPanelStyle, animateContent);

            Window ownerWindow =
                Window.GetWindow(this);
            FrameworkElement element = ownerWindow?.Content as FrameworkElement;
            if (element != null)
            {
                // For a 1000-pixel-wide window content docked Left, the overlay width is capped at
                // 1000 − 24.8 = 975.2 with the default ItemsHostSize; NaN leaves the other
                // dimension without a cap.
                if (Dock == Dock.Left || Dock == Dock.Right)
                {
                    FloatingAdorner.OnMaxSizeChanged(element.ActualWidth - ItemsHostSize, Double.NaN);
                }
                else
                {
                    FloatingAdorner.OnMaxSizeChanged(Double.NaN, element.ActualHeight - ItemsHostSize);
                }
            }

            item.RefreshState();
            if (FloatingAdorner == null || Layer == null)
                return;

            Layer.Remove(FloatingAdorner);
            // The visible flag is set before HasCurrentItem is recomputed so the count includes
            // this item.
            item.IsContentVisible = true;
            HasCurrentItem = Items.Any(x => x.IsContentVisible && !FloatingWindows.Keys.Contains(x));
            Layer.Add(FloatingAdorner);

            // While the mouse is captured the user still holds the mouse button down,
            // so the floating view must not disappear on its own.
            if (!IsMouseCaptured)
            {
                CreateAutoHideViewTimer(1000);
            }
        }

        public void ShowDockedView(IDockModel item)
        {
            // Does nothing while locked, for views that cannot dock, or for views whose state is
            // not Docked.
            if (item == null || _isLocked)
                return;

            var view = item.View;
            if (!view.IsDockAble)
                return;

            if (view.CurrentState == DockAbleViewState.Docked)
                OnDock(item);
        }

        internal void ShowFloatingWindow(DockModel item, Point position, Size size, Point offset, bool isDrag)
        {
            if (item == null)
                return;
            // Requires an unlocked host, a view that can float and a view already in the Floating
            // state; the caller sets that state first.
            if (IsLocked) return;

            var view = item.View;
            if (!view.IsFloatAble)
                return;
            if (view.CurrentState != DockAbleViewState.Floating)
                return;

            // Any overlay or docked panel showing this item is removed first, and the first item
            // still marked docked is shown again so the docked area is not left empty.
            CleanUpFloatingPanel(item);
            CleanUpDockedPanel(item);
            var dockedItem = Items.FirstOrDefault(x => x.IsDocked);
            if (dockedItem != null)
                ShowDockedView(dockedItem);

            // For example a position of (500, 300) with an offset of (-20, -10) places the window
            // at (480, 290).
            position = new Point(position.X + offset.X, position.Y + offset.Y);

            // A floating window for this model may already be available.
            if (FloatingWindows.ContainsKey(item))
                return;

            // The window is owned by this host's window, uses the view as its content and is
            // placed by hand at the computed position.
            var window = new FloatingWindow(this, position, size, view.IsWindowResizeAble, CloseWindowCommand, item.View)
            {
                DataContext = item,
                ShowInTaskbar = false,
                Content = item.View,
                Title = item.View.ViewTitle,
                Owner = Window.GetWindow(this),
                HeaderTemplate = DockItemHeaderTemplate,
                WindowStartupLocation = WindowStartupLocation.Manual
            };
            item.IsContentVisible = true;
            FloatingWindows.Add(item, window);
            // Clearing CurrentItem runs OnCurrentItemChanged, which removes the overlay of the
            // previous current item.
            CurrentItem = null;
            HasCurrentItem = Items.Any(x => x.IsContentVisible && !FloatingWindows.Keys.Contains(x));
            window.Show();
            window.Activate();
            // With a drag, the window carries on the user's mouse drag so the view moves with the
            // pointer.
            if (isDrag)
                window.StartDrag();
        }

        #endregion

        #region Event handlers and related functions

        protected override void
              OnLostKeyboardFocus(
        KeyboardFocusChangedEventArgs
            keyboardFocusChangedEventArgs)
        {
            // While locked, even the base handler is skipped.
            if (_isLocked)
                return;
            base.OnLostKeyboardFocus(keyboardFocusChangedEventArgs);

            // The overlay closes only when it exists and allows closing, and the pending timer is
            // cancelled first.
            if (FloatingAdorner == null || !FloatingAdorner.CanClose)
                return;
            CleanUpAutoHideViewTimer();

            var dockHostItem = keyboardFocusChangedEventArgs.NewFocus as DockHostItem;
            var dockModel = dockHostItem?.Content as IDockModel;
            // Focus moving to a strip item of this host whose view is not floating keeps the
            // overlay open, because that item will switch the view itself.
            if (dockModel?.View != null
                && GetViewOwner(dockModel.View) == this
                && dockModel.View.CurrentState != DockAbleViewState.Floating)
            {
                return;
            }
            CloseAutoHideView();
        }

        /// <summary>
        /// A one-shot Rendering handler: it removes itself first and then focuses the current view
        /// after the next frame, once the view is in the visual tree.
        /// </summary>
        private void ForceFocus(object sender, EventArgs eventArgs)
        {
            if (_isLocked)
                return;
            CompositionTarget.Rendering -= ForceFocus;
            if (CurrentItem?.View == null)
                return;
            IInputElement viewElement = CurrentItem.View as IInputElement;
            if (viewElement == null || viewElement.IsKeyboardFocused)
                return;
            Keyboard.Focus(viewElement);
        }

        private static void HandleCurrentItemChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs args)
        {
            var dockHost = dependencyObject as DockHost;
            if (dockHost == null) return;
            // OnCurrentItemChanged runs first, so its HasCurrentItem recalculations are
            // overwritten by the plain CurrentItem != null check that follows.
            dockHost.OnCurrentItemChanged(args.OldValue as IDockModel);
            dockHost.HasCurrentItem = dockHost.CurrentItem != null;
        }

        private static void HandleFloatingPanelStyleChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs args)
        {
            var dockHost = dependencyObject as DockHost;
            dockHost?.OnFloatingPanelStyleChanged();
        }

        private static void HandleSizeChanged(object sender, object args)
        {
            var dockHost = sender as DockHost;
            if (dockHost == null) return;
            ((RoutedEventArgs)args).Handled = true;
            dockHost.OnSizeChanged();
        }

        private static void HandleMaxDockedItemSpaceChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            var dockHost = sender as DockHost;
            dockHost?.OnMaxDockedItemSpaceChanged(args);
        }

        private void OnMaxDockedItemSpaceChanged(DependencyPropertyChangedEventArgs args)
        {
            // The docked panel gets the new MaxDockedItemSpace value, but the overlay is capped by
            // the window content size minus ItemsHostSize, not by this property.
            if (DockedFloatingPanel != null)
                DockedFloatingPanel.OnMaxSizeChanged((double)args.NewValue);
            if (FloatingAdorner != null)
            {
                var window = Window.GetWindow(this);
                if (window == null) return;
                FrameworkElement element = window.Content as FrameworkElement;

                if (element == null) return;
                if (Dock == Dock.Left || Dock == Dock.Right)
                {
                    FloatingAdorner.OnMaxSizeChanged(element.ActualWidth - ItemsHostSize, Double.NaN);
                }
                else
                {
                    FloatingAdorner.OnMaxSizeChanged(Double.NaN, element.ActualHeight - ItemsHostSize);
                }
            }
        }

        private void OnSizeChanged()
        {
            // Realigns the header offsets of the docked panel and the overlay with their items'
            // buttons after the layout has changed size.
            var dockedPanel = DockedFloatingPanel;
            var dockedModel = dockedPanel?.DataContext as DockModel;
            if (dockedModel != null)
            {
                Point relativePosition = CalculateItemOffset(dockedModel);
                dockedPanel.HorizontalHeaderOffset = relativePosition.X;
                dockedPanel.VerticalHeaderOffset = relativePosition.Y;
            }

            var adorner = FloatingAdorner;
            var adornerModel = adorner?.DataContext as DockModel;
            if (adornerModel == null)
                return;
            Point adornerPosition = CalculateItemOffset(adornerModel);
            adorner.HorizontalHeaderOffset = adornerPosition.X;
            adorner.VerticalHeaderOffset = adornerPosition.Y;
        }

        /// <summary>
        /// Calculates the relative offset from the floating panels origin to the position of the <see cref="DockHostItem"/>
        /// of <paramref name="item"/>.
        /// </summary>
        /// <param name="item">The dock model for which to calculate the item offset.</param>
        /// <returns>The vector from the upper left corner of the floating panel to the dock host item of
        /// <paramref name="item"/>.</returns>
        private Point CalculateItemOffset(IDockModel item)
        {
            // Returns (0, 0) when the item is null, when it has no container in the strip, or when
            // the container is not attached to a PresentationSource, in which case PointToScreen
            // would throw.
            if (item == null)
                return new Point();

            var contentPresenter =
                AutoHideHost.ItemContainerGenerator
                    .ContainerFromItem(item) as ContentPresenter;

            if (contentPresenter == null)
                return new Point();

            // Forces a layout pass so the positions read below reflect any items just inserted.
            AutoHideHost.UpdateLayout();
            contentPresenter.UpdateLayout();

            if (PresentationSource.FromVisual(contentPresenter) == null)
                return new Point();

            var contentpresenterUpperleftPnt = contentPresenter.PointToScreen(new Point(0, 0));
            var dockhostUpperleftPnt = PointFromScreen(contentpresenterUpperleftPnt);
            var autoHideHostUpperLeftPoint = PointFromScreen(AutoHideHost.PointToScreen(new Point(0, 0)));
            // The sums reduce to a + (b − a) = b, so the result is the container's top-left corner
            // in this host's coordinates; for example, a container 40 pixels below the host's top
            // edge gives (0, 40).
            var relativeX = autoHideHostUpperLeftPoint.X + (dockhostUpperleftPnt.X - autoHideHostUpperLeftPoint.X);
            var relativeY = autoHideHostUpperLeftPoint.Y + (dockhostUpperleftPnt.Y - autoHideHostUpperLeftPoint.Y);

            return new Point(relativeX, relativeY);
        }

        private void CleanUpFloatingPanel()
        {
            // With an overlay, it is removed from the layer and disconnected before HasCurrentItem
            // is recomputed; without one, only the recomputation runs.
            if (FloatingAdorner != null)
            {
                Layer?.Remove(FloatingAdorner);
                FloatingAdorner.Disconnect();
                HasCurrentItem = Items.Any(x => x.IsContentVisible && !FloatingWindows.Keys.Contains(x));
                FloatingAdorner = null;
            }
            else
                HasCurrentItem = Items.Any(x => x.IsContentVisible && !FloatingWindows.Keys.Contains(x));
        }

        /// <summary>
        /// Removes the floating panel and the auto hide timer if the floating panel shows <paramref name="model"/>.
        /// </summary>
        /// <param name="model">The <see cref="IDockModel"/> whose floating panel is to be cleaned up.</param>
        private void CleanUpFloatingPanel(IDockModel model)
        {
            // Leaves an overlay that shows a different model untouched.
            if (FloatingAdorner != null && FloatingAdorner.DataContext == model)
            {
                CleanUpAutoHideViewTimer();
                CleanUpFloatingPanel();
            }
        }

        private void CleanUpDockedPanel(IDockModel item)
        {
            // With a null item the docked panel is cleared whatever it shows and no visibility
            // flag changes; with an item, the panel is cleared only when it shows that item.
            if (DockedFloatingPanel == null)
                return;
            if (item != null && DockedFloatingPanel.DataContext != item)
                return;

            if (item != null)
            {
                item.IsContentVisible = false;
                HasCurrentItem = Items.Any(x => x.IsContentVisible && !FloatingWindows.Keys.Contains(x));
            }
            DockedFloatingPanel.DataContext = null;
            DockedFloatingPanel.Content = null;
            DockedFloatingPanel = null;
            // Dropping the panel reference means the next OnDock builds a new FloatingPanel.
            DockedHost.Content = null;
        }

        private void CreateAutoHideViewTimer(int timeSpan = 1000)
        {
            // Does nothing while a timer exists, even if it was started with a different interval.
            if (autoHidingViewTimer != null)
                return;
            autoHidingViewTimer = new Timer(timeSpan);
            autoHidingViewTimer.Elapsed += HandleCloseAutoHideView;
            autoHidingViewTimer.Start();
        }

        private void CleanUpAutoHideViewTimer()
        {
            // The field is copied to a local and cleared first, so an Elapsed callback or a second
            // caller that runs meanwhile finds no timer to clean up.
            var autoHideViewTimer = autoHidingViewTimer;
            if (autoHideViewTimer == null)
                return;

            autoHidingViewTimer = null;
            autoHideViewTimer.Elapsed -= HandleCloseAutoHideView;
            autoHideViewTimer.Stop();
            autoHideViewTimer.Dispose();
        }

        private void HandleCloseAutoHideView(object sender, System.Timers.ElapsedEventArgs args)
        {
            // Disposing the timer before queuing CloseAutoHideView on the UI dispatcher makes one
            // tick close the overlay once.
            CleanUpAutoHideViewTimer();
            if (Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(CloseAutoHideView));
            }
            else
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(CloseAutoHideView));
            }
        }

        private void HandleCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Add, Remove and Move are copied into AutoHideHost.Items; other actions only update
            // HasItems.
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    var c = args.NewStartingIndex;
                    // Items must be DockModel instances, because the foreach cast throws for other
                    // IDockModel types.
                    foreach (DockModel model in args.NewItems)
                    {
                        // Removing before adding keeps exactly one subscription;
                        // HandleHostSizeChanged detaches itself after it fires, so each addition
                        // arms one offset update.
                        AutoHideHost.SizeChanged -= HandleHostSizeChanged;
                        AutoHideHost.SizeChanged += HandleHostSizeChanged;
                        // Past the end of the strip the model is appended; for example, a starting
                        // index of 2 with two items already in the strip appends.
                        if (c < AutoHideHost.Items.Count)
                        {
                            AutoHideHost.Items.Insert(c, model);
                        }
                        else
                        {
                            AutoHideHost.Items.Add(model);
                        }

                        if (model.View.CurrentState == DockAbleViewState.Docked)
                        {
                            ShowDockedView(model);
                        }
                        else if (model.View.CurrentState == DockAbleViewState.Floating)
                        {
                            ShowFloatingWindow(model, new Point(model.WindowLeft, model.WindowTop),
                                new Size(model.View.FloatingWidth, model.View.FloatingHeight), new Point(0, 0),
                                false);
                        }

                        // Moving the index along keeps several added models in their collection
                        // order.
                        c++;
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    foreach (DockModel model in args.OldItems)
                    {
                        // Items no longer holds the removed model here, so the next docked item
                        // shown is always another one.
                        if (model.View.CurrentState == DockAbleViewState.Docked)
                        {
                            CleanUpDockedPanel(model);
                            var dockedItem = Items.FirstOrDefault(x => x.IsDocked);
                            if (dockedItem != null)
                                ShowDockedView(dockedItem);
                        }
                        else if (model.View.CurrentState == DockAbleViewState.AutoHidden)
                        {
                            // An auto-hidden model is closed only if it is the current one;
                            // otherwise no overlay shows it.
                            if (CurrentItem == model)
                                HideAutoHiddenView(model, false);
                        }
                        else if (model.View.CurrentState == DockAbleViewState.Floating)
                        {
                            HandleWindowClose(model);
                        }

                        AutoHideHost.Items.Remove(model);
                    }
                    break;

                case NotifyCollectionChangedAction.Move:
                    // Each model is moved from its old index to its new index in turn, keeping the
                    // strip in step with Items.
                    var oldIndex = args.OldStartingIndex;
                    var newIndex = args.NewStartingIndex;
                    foreach (DockModel model in args.NewItems)
                    {
                        AutoHideHost.Items.RemoveAt(oldIndex);
                        AutoHideHost.Items.Insert(newIndex, model);
                        oldIndex++;
                        newIndex++;
                    }
                    break;
            }

            HasItems = Items.Count > 0;
        }

        private void HandleHostSizeChanged(object sender, SizeChangedEventArgs args)
        {
            if (AutoHideHost == null) return;
            // Runs once per subscription, then sends the host a size update so offsets use the
            // grown strip.
            AutoHideHost.SizeChanged -= HandleHostSizeChanged;
            HandleSizeChanged(this, args);
        }

        private void HandleWindowClose(object commandParameter)
        {
            var model = commandParameter as IDockModel;
            // Ignores parameters that are not models and models with no open window.
            if (model == null) return;
            if (!FloatingWindows.ContainsKey(model)) return;
            // The flag is cleared and the entry removed before HasCurrentItem is recomputed, and
            // the window is closed last.
            model.IsContentVisible = false;
            FloatingWindow window = FloatingWindows[model];
            FloatingWindows.Remove(model);
            HasCurrentItem = Items.Any(x => x.IsContentVisible && !FloatingWindows.Keys.Contains(x));
            window.Close();
        }

        private void CloseAutoHideView()
        {
            // Both branches end by removing the overlay; clearing CurrentItem with the flag set
            // keeps OnCurrentItemChanged from running.
            if (CurrentItem != null)
            {
                    isInternalChange = true;
                    CurrentItem = null;
                    isInternalChange = false;
                    CleanUpFloatingPanel();
            }
            else
                CleanUpFloatingPanel();
        }

        private void OnCurrentItemChanged(IDockModel oldItem)
        {
            if (isInternalChange)
                return;

            // A current item that is not a DockModel is treated like null, and only the overlay of
            // the old item is removed.
            var item = CurrentItem as DockModel;
            if (item == null)
            {
                CleanUpFloatingPanel(oldItem);
                return;
            }

            var view = item.View;
            if (view.CurrentState == DockAbleViewState.Docked)
            {
                if (oldItem != null && oldItem.View != null
                    && oldItem.View.CurrentState == DockAbleViewState.AutoHidden)
                {
                    // Hiding the old item at once clears CurrentItem through CloseAutoHideView, so
                    // the next lines set it back while the flag suppresses the callback.
                    HideAutoHiddenView(oldItem, false);
                    isInternalChange = true;
                    CurrentItem = item;
                    HasCurrentItem = Items.Any(x => x.IsContentVisible && !FloatingWindows.Keys.Contains(x));
                }

                ShowDockedView(CurrentItem);
                // The flag is reset only after ShowDockedView has run.
                isInternalChange = false;
            }
            else if (view.CurrentState == DockAbleViewState.AutoHidden)
            {
                // The first docked item is shown again before the overlay opens, so the docked
                // area keeps its content; the overlay animates only when nothing was current
                // before.
                IDockModel dockedItem = Items.FirstOrDefault(currentitem => currentitem.IsDocked);
                if (dockedItem != null)
                    ShowDockedView(dockedItem);
                ShowAutoHiddenView(CurrentItem, oldItem == null);
                // Removing the timer that ShowAutoHiddenView started keeps the chosen overlay open
                // until focus is lost or it is hidden on purpose.
                CleanUpAutoHideViewTimer();
            }

            CompositionTarget.Rendering -= ForceFocus;
            // Removing before adding keeps at most one ForceFocus subscription waiting for the
            // next frame.
            CompositionTarget.Rendering += ForceFocus;
        }

        private void OnFloatingPanelStyleChanged()
        {
            if (FloatingAdorner != null)
                FloatingAdorner.OnFloatingPanelStyleChanged(FloatingPanelStyle);
            if (DockedFloatingPanel != null)
                DockedFloatingPanel.Style = FloatingPanelStyle;
        }

        private void OnDock(IDockModel item)
        {
            // An overlay showing this item is removed so the view is never in two hosts at once.
            CleanUpFloatingPanel(item);
            item.IsContentVisible = true;

            if (DockedFloatingPanel != null)
            {
                // Returns early when the panel already shows this item, so its offsets are not
                // recomputed.
                if (DockedFloatingPanel.DataContext == item) return;

                var previousItem = DockedFloatingPanel.DataContext as IDockModel;
                if (previousItem != null)
                    previousItem.IsContentVisible = false;
                DockedFloatingPanel.DataContext = null;
                DockedFloatingPanel.Content = null;

                // The item becomes current with the flag set, so OnCurrentItemChanged does not run
                // again.
                if (CurrentItem != item)
                {
                    isInternalChange = true;
                    CurrentItem = item;
                    isInternalChange = false;
                }
            }

            if (DockedFloatingPanel == null)
            {
                // Header template, Dock and the capability flags are set only when the panel is
                // created; a reused panel keeps the values from the item it was created for.
                DockedFloatingPanel = new FloatingPanel();
                DockedFloatingPanel.HeaderTemplate = DockItemHeaderTemplate;
                DockedFloatingPanel.Dock = Dock;
                DockedFloatingPanel.CanFloat = item.IsFloatAble;
                DockedFloatingPanel.CanDock = item.IsDockAble;
                DockedFloatingPanel.CanResize = item.IsPanelResizeAble;
                if (FloatingPanelStyle != null)
                    DockedFloatingPanel.Style = FloatingPanelStyle;
            }

            // Header offsets and the size limit are applied on every dock, so they match the item
            // being shown.
            Point relativePosition = CalculateItemOffset(item);
            DockedFloatingPanel.HorizontalHeaderOffset = relativePosition.X;
            DockedFloatingPanel.VerticalHeaderOffset = relativePosition.Y;
            DockedFloatingPanel.MaxItemSpace = MaxDockedItemSpace;
            DockedFloatingPanel.Content = item.View;
            DockedFloatingPanel.DataContext = item;
            DockedHost.Content = DockedFloatingPanel;
            item.RefreshState();
            HasCurrentItem = Items.Any(x => x.IsContentVisible && !FloatingWindows.Keys.Contains(x));
        }

        private void ToggleDockState(DockModel item)
        {
            if (item == null)
                return;
            var view = item.View;
            if (!view.IsDockAble)
                return;
            // Docked becomes AutoHidden, and any other state, Floating included, becomes Docked.
            view.CurrentState = view.CurrentState == DockAbleViewState.Docked
                ? DockAbleViewState.AutoHidden
                : DockAbleViewState.Docked;
            if (view.CurrentState == DockAbleViewState.Docked)
            {
                ShowDockedView(item);
                return;
            }
            if (view.CurrentState == DockAbleViewState.AutoHidden)
            {
                // When the item leaves the docked state, the first item still marked docked is
                // shown, then this item opens as an overlay without animation.
                IDockModel dockedModel = Items.FirstOrDefault(x => x.IsDocked);
                if (dockedModel != null)
                {
                    ShowDockedView(dockedModel);
                }
                ShowAutoHiddenView(item, false);
            }
        }

        #endregion
    }
}
