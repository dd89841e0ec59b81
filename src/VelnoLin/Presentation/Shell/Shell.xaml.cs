/*
 * Hosts the application's main WPF window. It subscribes on the UI thread to close,
 * view-registration and window-mode events from the event aggregator, and reacts by showing or
 * collapsing three overlay grids, pulling keyboard focus into them and hiding floating owned
 * windows while a modal layer is up. Key presses are previewed and resolved to commands through
 * the command manager. Window-mode toggling switches between a bordered window and a borderless
 * top-most one, using bounds saved in fields and screen bounds captured by a window-message hook
 * while _isToggeling is set. Closing unregisters all views and plays a fade-out storyboard, and
 * FormFadeOutCompleted then shuts the application down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Shell.Contracts;
using VelnoLin.Presentation.Shell.Contracts.Events;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Docking;
using VelnoLin.Tools.Commands;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Commands.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Infrastructure.Core.Assertions;
using Size = System.Windows.Size;


namespace VelnoLin.Presentation.Shell
{
    public partial class Shell : IShell
    {
        #region Attributes
        /// <summary>
        /// Resolved from Resources on every access instead of being cached in a field.
        /// </summary>
        private System.Windows.Media.Animation.Storyboard FormFadeOut => (System.Windows.Media.Animation.Storyboard)Resources["FormFadeOut"];
        private readonly IFenterixEventAggregator _eventAggregator;
        private readonly ILayoutManager _layoutManager;
        private readonly IFenterixCommandManager _commandManager;
        private readonly ILayoutSink _layoutSink;
        /// <summary>
        /// Window state restored when leaving borderless mode; it is overwritten each time
        /// ToggleWindowStyle enters borderless mode.
        /// </summary>
        private WindowState _oldWindowState;
        /// <summary>
        /// True only inside the borderless branch of ToggleWindowStyle; it stops HandleSizeChanged
        /// from restoring the border and is the only time HandleHwndSourceHook captures screen
        /// bounds.
        /// </summary>
        private bool _isToggeling;

        /// <summary>
        /// Screen bounds captured by HandleHwndSourceHook; default means nothing captured, and it
        /// is reset to default once applied.
        /// </summary>
        private Rect _screenWindowRect;
        /// <summary>
        /// Bordered window bounds saved when going borderless from maximized; default means nothing
        /// to restore.
        /// </summary>
        private Rect _oldWindowRect;

        #endregion Attributes

        #region Constructors

        /// <summary>
        /// Only three arguments are asserted; layoutSink is stored as given and first used when the
        /// workspace selection region's layout updates.
        /// </summary>
        public Shell(
            IFenterixEventAggregator eventAggregator,
            ILayoutManager layoutManager,
            IFenterixCommandManager commandManager,
            ILayoutSink layoutSink)
        {
            Assertion.NotNull(eventAggregator, () => eventAggregator);
            Assertion.NotNull(layoutManager, () => layoutManager);
            Assertion.NotNull(commandManager, () => commandManager);

            _eventAggregator = eventAggregator;
            _layoutManager = layoutManager;
            _commandManager = commandManager;
            _layoutSink = layoutSink;

            // Must run before MainMenuPopup is used below, since named elements only exist after
            // it.
            InitializeComponent();

            // UI-thread delivery is needed because every handler touches WPF elements.
            _eventAggregator.GetEvent<ShellEvents.AppCloseRequest>().Subscribe(OnApplicationCloseRequest, FenterixThreadOption.UIThread);
            _eventAggregator.GetEvent<ShellEvents.AppClosingEvent>().Subscribe(OnApplicationClose, FenterixThreadOption.UIThread);
            _eventAggregator.GetEvent<LayoutEvents.ViewRegisteredEvent>().Subscribe(OnViewRegistered, FenterixThreadOption.UIThread);
            _eventAggregator.GetEvent<LayoutEvents.ViewUnregisteredEvent>().Subscribe(OnViewUnregistered, FenterixThreadOption.UIThread);
            _eventAggregator.GetEvent<ShellEvents.WindowModeChangeEvent>().Subscribe(OnToggleWindowMode, FenterixThreadOption.UIThread);

            SizeChanged += HandleSizeChanged;

            // The window starts minimized, and Maximized is what the bordered branch of
            // ToggleWindowStyle restores if no borderless switch has recorded a state yet.
            _oldWindowState = WindowState.Maximized;
            WindowState = WindowState.Minimized;

            MainMenuPopup.CustomPopupPlacementCallback = HandlePlaceMainMenu;
            Loaded += OnLoaded;
        }
        #endregion

        #region IShell Members

        /// <inheritdoc />
        public bool IsInWindowMode => WindowStyle != WindowStyle.None;

        /// <summary>
        /// Keeps the first content column at least a fifth of the window width, e.g. 1000 px wide
        /// gives a minimum of 200 px.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            ContentColumn1.MinWidth = ActualWidth / 5;

            // Tag gets a new Guid on every render size change, so anything bound to Tag sees a
            // changed value each time.
            Tag = Guid.NewGuid();

            SetMaxLayoutRootDimensions();
        }

        /// <summary>
        /// The cast throws for a non-KeyEventArgs argument; the assertion only catches null.
        /// Modifiers are read from the keyboard at call time, not from the event.
        /// </summary>
        private static IFenterixCommandShortcut GetShortcutFromKeyEventArgs(object keyEventArgs)
        {
            var args = (KeyEventArgs)keyEventArgs;
            Assertion.NotNull(args, () => args);

            return new FenterixCommandShortcut(Keyboard.Modifiers, args.Key);
        }

        /// <summary>
        /// Runs the command registered for the pressed shortcut, if it can run now: the command manager looks it up under
        /// the id of the innermost shown view around the focused element that registers commands under it (ISupportsHelp),
        /// else, unless the focused element is a text input (TextBoxBase, PasswordBox) or lies in one of the modal layers (the
        /// modal, transparent modal and top-most layer, where the input lock stands), under the shown workspace's id (a
        /// desk registers its common commands under it; a key typed into a text field, such as the diagnosis panel's cells,
        /// stays there, and a desk's commands do not run under a modal layer), then among the global ones (where a view that
        /// registers commands has none for the shortcut, the command manager already looks there).
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Walks up the visual tree to the nearest ISupportsHelp ancestor; if OriginalSource is
            // not a Visual, element stays null and the workspace or global scope is used.
            var element = e.OriginalSource as Visual;
            while (element != null && !(element is ISupportsHelp))
                element = VisualTreeHelper.GetParent(element) as Visual;
            var shortcut = GetShortcutFromKeyEventArgs(e);
            // Example: a key pressed in a TextBox outside any ISupportsHelp view looks up
            // Guid.Empty twice; the same key on a plain button looks up the current workspace id
            // first, then Guid.Empty if nothing is found.
            IFenterixCommand command = _commandManager.GetCommandByShortcut(shortcut, element is ISupportsHelp view ? view.GetContentId()
                : Keyboard.FocusedElement is TextBoxBase || Keyboard.FocusedElement is PasswordBox || ModalLayerGrid.IsKeyboardFocusWithin
                    || TransparentModalLayerGrid.IsKeyboardFocusWithin || TopMostGrid.IsKeyboardFocusWithin ? Guid.Empty : _layoutManager.CurrentWorkspace?.Id ?? Guid.Empty)
                ?? _commandManager.GetCommandByShortcut(shortcut, Guid.Empty);
            // The command gets a null parameter; when it is missing or cannot execute, e.Handled
            // stays false and the key continues to its normal target.
            if (command != null && command.CanExecute(null))
            {
                command.Execute(null);
                e.Handled = true;
            }
        }

        /// <summary>
        /// When a borderless window is left a non-maximized state from outside ToggleWindowStyle,
        /// the border comes back, so a borderless window is only ever kept maximized or mid-toggle.
        /// </summary>
        private void HandleSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            if (!IsInWindowMode && WindowState != WindowState.Maximized)
            {
                if (!_isToggeling)
                {
                    WindowStyle = WindowStyle.ThreeDBorderWindow;
                }
            }
        }

        /// <summary>
        /// Answers the close request (the main menu's Exit entry): the session manager and the shell are told that the
        /// application closes.
        /// </summary>
        private void OnApplicationCloseRequest(AppCloseEventPayload payload)
        {
            // ApplicationExit goes out first, then AppClosingEvent, which this shell receives
            // itself through OnApplicationClose.
            _eventAggregator.GetEvent<ApplicationEvents.ApplicationExit>().Publish(string.Empty);
            _eventAggregator.GetEvent<ShellEvents.AppClosingEvent>().Publish(payload);
        }

        /// <summary>
        /// Unregisters all views and fades the shell out when the application closes
        /// </summary>
        /// <param name="payload"></param>
        private void OnApplicationClose(AppCloseEventPayload payload)
        {
            // Passes true unless the payload's IsS4ServerDown flag is set.
            _layoutManager.UnregisterAllViews(!payload.IsS4ServerDown);
            FormFadeOut.Begin();
        }

        private void FormFadeOutCompleted(object sender, EventArgs eventArgs)
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// The entering flag is ignored; the direction comes from IsInWindowMode.
        /// </summary>
        private void OnToggleWindowMode(bool entering)
        {
            ToggleWindowStyle();
        }

        /// <summary>
        /// Each of the three categories maps to one overlay grid; any other category leaves the
        /// layers unchanged.
        /// </summary>
        private void OnViewRegistered(LayoutableView layoutableView)
        {
            Assertion.NotNull(layoutableView, () => layoutableView);

            if (layoutableView.Category == ContextCategory.ActiveForm)
            {
                ActivateModalLayer();
            }
            else if (layoutableView.Category == ContextCategory.ModalForm)
            {
                ActivateTransparentModalLayer();
            }
            else if (layoutableView.Category == ContextCategory.SystemModalForm)
            {
                ActivateTopMostLayer();
            }
        }

        /// <summary>
        /// Removing the handler before adding it keeps at most one subscription, however often a
        /// view of this category registers.
        /// </summary>
        private void ActivateModalLayer()
        {
            ModalLayerGrid.Visibility = Visibility.Visible;

            CompositionTarget.Rendering -= HandleModalLayerRendering;
            if (!ModalLayerGrid.IsKeyboardFocusWithin)
            {
                // Focus is only pulled in when it is not already inside the layer; the handler
                // then tries once per rendered frame.
                CompositionTarget.Rendering += HandleModalLayerRendering;
            }

            // Floating owned windows are hidden so they cannot cover the modal layer.
            SetVisibilityOfOwnedWindows(Visibility.Hidden);
        }

        private void ActivateTransparentModalLayer()
        {
            TransparentModalLayerGrid.Visibility = Visibility.Visible;

            CompositionTarget.Rendering -= HandleTransparentModalLayerRendering;
            if (!TransparentModalLayerGrid.IsKeyboardFocusWithin)
            {
                CompositionTarget.Rendering += HandleTransparentModalLayerRendering;
            }

            SetVisibilityOfOwnedWindows(Visibility.Hidden);
        }

        
        /// <summary>
        /// A layer is collapsed on any unregister of its category; there is no count of views per
        /// layer.
        /// </summary>
        private void OnViewUnregistered(LayoutableView layoutAbleView)
        {
            Assertion.NotNull(layoutAbleView, () => layoutAbleView);

            if (layoutAbleView.Category == ContextCategory.ActiveForm)
            {
                DeactivateModalLayerLayer();
            }
            else if (layoutAbleView.Category == ContextCategory.ModalForm)
            {
                DeactivateTransparentModalLayerLayer();
            }
            else if (layoutAbleView.Category == ContextCategory.SystemModalForm)
            {
                DeactivateTopMostLayer();
            }
        }

        /// <summary>
        /// Unlike the other two layers, the top-most layer leaves floating owned windows visible.
        /// </summary>
        private void ActivateTopMostLayer()
        {
            TopMostGrid.Visibility = Visibility.Visible;

            CompositionTarget.Rendering -= HandleTopMostLayerRendering;
            if (TopMostGrid.IsKeyboardFocusWithin)
            {
                return;
            }
            CompositionTarget.Rendering += HandleTopMostLayerRendering;
        }

        private void DeactivateModalLayerLayer()
        {
            ModalLayerGrid.Visibility = Visibility.Collapsed;
            // Shows floating owned windows again regardless of whether another layer is still
            // visible.
            SetVisibilityOfOwnedWindows(Visibility.Visible);
        }

        private void DeactivateTransparentModalLayerLayer()
        {
            TransparentModalLayerGrid.Visibility = Visibility.Collapsed;
            SetVisibilityOfOwnedWindows(Visibility.Visible);
        }

        private void DeactivateTopMostLayer()
        {
            TopMostGrid.Visibility = Visibility.Collapsed;
        }


        private void ShellSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            SetMaxLayoutRootDimensions();
        }

        private void HandleWindowStateChanged(object sender, EventArgs eventArgs)
        {
            SetMaxLayoutRootDimensions();
        }

        /// <summary>
        /// Places the menu half the target's width across and 10 units below its bottom, with both
        /// coordinates multiplied by DpiScaleX of the logo element: a 200x40 target at 150% gives
        /// (150, 75).
        /// </summary>
        private CustomPopupPlacement[] HandlePlaceMainMenu(Size popupSize, Size targetSize, Point offset)
        {
            if (MainMenuPopup.PlacementTarget is Control control)
            {
                var dpi = VisualTreeHelper.GetDpi(PART_CompanyLogo);
                return new[] { new CustomPopupPlacement(new Point((control.ActualWidth / 2) * dpi.DpiScaleX, (control.ActualHeight + 10) * dpi.DpiScaleX), PopupPrimaryAxis.None) };
            }
            // Without a Control as placement target the menu opens at the target's origin.
            return new[] { new CustomPopupPlacement(new Point(0, 0), PopupPrimaryAxis.None) };
        }

        /// <summary>
        /// Caps LayoutRoot to the main window's client size; does nothing while there is no
        /// application or main window.
        /// </summary>
        private void SetMaxLayoutRootDimensions()
        {
            if (Application.Current == null)
            {
                return;
            }

            if (Application.Current.MainWindow == null)
            {
                return;
            }

            Size size = default(Size);
            if (WindowTools.GetClientSize(Application.Current.MainWindow, out size))
            {
                LayoutRoot.MaxWidth = size.Width;
                LayoutRoot.MaxHeight = size.Height;
                return;
            }

            // Fallback when the client size cannot be read: lift the cap, force a layout pass,
            // then cap at the size the layout root actually took.
            LayoutRoot.MaxWidth = double.PositiveInfinity;
            LayoutRoot.MaxHeight = double.PositiveInfinity;
            LayoutRoot.UpdateLayout();

            LayoutRoot.MaxWidth = LayoutRoot.ActualWidth;
            LayoutRoot.MaxHeight = LayoutRoot.ActualHeight;
        }

        /// <summary>
        /// Runs every frame until focus is inside the layer; on the frame that finds it there, it
        /// unsubscribes but still moves focus to the first element once more.
        /// </summary>
        private void HandleTopMostLayerRendering(object sender, EventArgs eventArgs)
        {
            if (TopMostGrid.IsKeyboardFocusWithin)
            {
                CompositionTarget.Rendering -= HandleTopMostLayerRendering;
            }

            TopMostGrid.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
        }

        private void HandleModalLayerRendering(object sender, EventArgs e)
        {
            if (ModalLayerGrid.IsKeyboardFocusWithin)
            {
                CompositionTarget.Rendering -= HandleModalLayerRendering;
            }

            ModalLayerGrid.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
        }

        private void HandleTransparentModalLayerRendering(object sender, EventArgs e)
        {
            if (TransparentModalLayerGrid.IsKeyboardFocusWithin)
            {
                CompositionTarget.Rendering -= HandleTransparentModalLayerRendering;
            }

            TransparentModalLayerGrid.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
        }

        /// <summary>
        /// Bordered to borderless: state is saved, and a maximized window is set Normal, not
        /// resizable and top-most, taking captured screen bounds if any; a non-maximized one is
        /// maximized, which keeps HandleSizeChanged from restoring the border. Borderless to
        /// bordered: saved state, border, grip resizing and saved bounds are restored.
        /// </summary>
        private void ToggleWindowStyle()
        {

            if (IsInWindowMode)
            {
                _oldWindowState = WindowState;
                WindowStyle = WindowStyle.None;
                // Set after WindowStyle changes and before WindowState changes, so the size
                // changes from the state switch do not bring the border back.
                _isToggeling = true;

                if (WindowState == WindowState.Maximized)
                {
                    ResizeMode = ResizeMode.NoResize;
                    WindowState = WindowState.Normal;
                    // Saved after switching to Normal, so these are the restored bounds, which the
                    // bordered branch puts back.
                    _oldWindowRect = new Rect(new Point(Left, Top), new Size(Width, Height));

                    // Bounds captured by the hook during the switch to Normal are applied once and
                    // then cleared.
                    if (_screenWindowRect != default)
                    {
                        Top = _screenWindowRect.Top;
                        Left = _screenWindowRect.Left;
                        Width = _screenWindowRect.Width;
                        Height = _screenWindowRect.Height;

                        _screenWindowRect = default;
                    }

                    Topmost = true;
                }
                else
                {
                    WindowState = WindowState.Maximized;
                }

                _isToggeling = false;
            }
            else
            {
                // Restores the state saved when entering borderless mode, Maximized before any
                // such switch.
                WindowState = _oldWindowState;

                WindowStyle = WindowStyle.ThreeDBorderWindow;
                ResizeMode = ResizeMode.CanResizeWithGrip;
                Topmost = false;

                // Bounds are only restored when the last borderless switch started from a
                // maximized window.
                if (_oldWindowRect != default)
                {
                    Top = _oldWindowRect.Top;
                    Left = _oldWindowRect.Left;
                    Width = _oldWindowRect.Width;
                    Height = _oldWindowRect.Height;

                    _oldWindowRect = default;
                }
            }
        }

        /// <summary>
        /// Toggles the source window visibility by hiding / showing them. This is neccessary when modality is
        /// enloyed. The WPF modality works only if we have a default window wich is the MainWindow or null
        /// </summary>
        /// <param name="visibility"></param>
        private void SetVisibilityOfOwnedWindows(Visibility visibility)
        {
            // Only FloatingWindow instances owned by the main window are affected; ToList takes a
            // snapshot before visibility changes.
            List<FloatingWindow> ownedWindows = null;
            if (Application.Current is Application app)
            {
                if (app.MainWindow is Window mainWindow)
                {
                    ownedWindows = mainWindow.OwnedWindows?.OfType<FloatingWindow>().ToList();
                }
            }

            if (ownedWindows == null)
            {
                return;
            }

            foreach (FloatingWindow ownedWindow in ownedWindows)
            {
                ownedWindow.Visibility = visibility;
            }
        }

        /// <summary>
        /// Handle loaded event to start tracking the position of the workspace selection region
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="routedEventArgs"></param>
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Detaches itself so the tracking is attached only once.
            Loaded -= OnLoaded;
            WorkspaceSelectRegionPlaceholder.LayoutUpdated += HandleWorkspaceSelectRegionLayoutUpdated;
        }

        /// <summary>
        /// Passes the position of the workspace selection region within the shell to the layout sink
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleWorkspaceSelectRegionLayoutUpdated(object sender, EventArgs e)
        {
            // TransformToAncestor throws when this window is not an ancestor, so updates are
            // skipped while the placeholder is outside it.
            if (!this.IsAncestorOf(WorkspaceSelectRegionPlaceholder))
            {
                return;
            }

            // Sends the placeholder's top-left corner in shell coordinates.
            _layoutSink.UpdatePhasebarPosition(WorkspaceSelectRegionPlaceholder.TransformToAncestor(this).Transform(new Point(0, 0)));
        }

        /// <summary>
        /// Handles the source initialized event to get shell window hwnd handle
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void shell_SourceInitialized(object sender, EventArgs e)
        {
            // Without an HwndSource for this window's handle, no hook is added and screen bounds
            // are never captured.
            if (!(HwndSource.FromHwnd(new WindowInteropHelper(this).Handle) is HwndSource hwndSource))
            {
                return;
            }

            hwndSource.AddHook(HandleHwndSourceHook);
        }

        /// <summary>
        /// Detect min / max window message to get window values relative to screen
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        private IntPtr HandleHwndSourceHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            const int wmGetMinMaxInfo = 0x0024;/* WM_GETMINMAXINFO message */

            // Capturing happens only during ToggleWindowStyle's borderless branch and while the
            // window is not maximized, i.e. after WindowState was set to Normal, so the bounds can
            // be present when the branch reads _screenWindowRect.
            if (msg != wmGetMinMaxInfo || WindowState == WindowState.Maximized || !_isToggeling)
            {
                return IntPtr.Zero;
            }

            // The message is never marked handled, so the default processing still runs.
            _screenWindowRect = WindowTools.GetCurrentScreenMaxPositionSize(lParam);
            return IntPtr.Zero;
        }

        #endregion IShell Members
    }
}
