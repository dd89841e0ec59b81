#region Using Directives
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using Microsoft.Windows.Design.PropertyEditing;

using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Docking;
#endregion

namespace VelnoLin.Shell.Indication
{
    /// <summary>
    /// Provides visual indication for different information -  like errors, warnings, messages and prompts.
    /// </summary>
    public abstract class IndicatorControl : Button, IRegistrationAware, IFloatAbleViewCharacteristics, IViewCharacteristics
    {
        /// <summary>
        /// Defines the <see cref="OpenedView"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OpenedViewProperty
            = DependencyProperty.Register("OpenedView", typeof(FrameworkElement), typeof(IndicatorControl), new PropertyMetadata(null));

        /// <summary>
        /// Defines the <see cref="IsOpen"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty
            = DependencyProperty.Register("IsOpen", typeof(bool), typeof(IndicatorControl), new PropertyMetadata(false, HandleIsOpenChanged));

        /// <summary>
        /// Defines the <see cref="IndicationMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IndicationModeProperty
            = DependencyProperty.Register("IndicationMode", typeof(IndicationMode), typeof(IndicatorControl), new PropertyMetadata(IndicationMode.Balloon));

        /// <summary>
        /// Defines the <see cref="CloseOpenViewCommand"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CloseOpenViewCommandProperty
            = DependencyProperty.Register("CloseOpenViewCommand", typeof(ICommand), typeof(IndicatorControl), new PropertyMetadata(null));

        /// <summary>
        /// Defines the <see cref="OpenViewHeaderContent"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OpenViewHeaderContentProperty
            = DependencyProperty.Register("OpenViewHeaderContent", typeof(string), typeof(IndicatorControl), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Defines the <see cref="WindowHeaderTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty WindowHeaderTemplateProperty
            = DependencyProperty.Register("WindowHeaderTemplate", typeof(DataTemplate), typeof(IndicatorControl), new PropertyMetadata(null));

        #region Properties

        /// <summary>
        /// Gets or sets the content to be rendered in the open view.
        /// </summary>
        [AlternateContentProperty]
        public FrameworkElement OpenedView
        {
            get { return (FrameworkElement)this.GetValue(OpenedViewProperty); }
            set { this.SetValue(OpenedViewProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the indicator view is open or not.
        /// </summary>
        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { this.SetValue(IsOpenProperty, value); }
        }

        /// <summary>
        /// Gets or sets the <see cref="IndicationMode"/>.
        /// </summary>
        public IndicationMode IndicationMode
        {
            get { return (IndicationMode)this.GetValue(IndicationModeProperty); }
            set { this.SetValue(IndicationModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the <see cref="ICommand"/> to close the <see cref="OpenedView"/>.
        /// </summary>
        public ICommand CloseOpenViewCommand
        {
            get { return (ICommand)this.GetValue(CloseOpenViewCommandProperty); }
            set { this.SetValue(CloseOpenViewCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the open view header content.
        /// </summary>
        public string OpenViewHeaderContent
        {
            get { return (string)this.GetValue(OpenViewHeaderContentProperty); }
            set { this.SetValue(OpenViewHeaderContentProperty, value); }
        }

        /// <summary>
        /// Gets or sets the window header template.
        /// </summary>
        public DataTemplate WindowHeaderTemplate
        {
            get { return (DataTemplate)this.GetValue(WindowHeaderTemplateProperty); }
            set { this.SetValue(WindowHeaderTemplateProperty, value); }
        }

        /// <summary>
        /// Gets whether the content should remain visible in keyboard fullscreen mode or not.
        /// </summary>
        public abstract bool RemainVisibleInFullscreenMode { get; }

        /// <summary>
        /// Gets the title of the view.
        /// </summary>
        public abstract string ViewTitle { get; }

        /// <summary>
        /// Gets the URI of the preview of the view.
        /// </summary>
        public abstract Uri PreviewUri { get; }

        /// <summary>
        /// Gets the categorized configuration used to load and store the layout.
        /// </summary>
        protected abstract IFenterixCategorizedConfiguration CategorizedConfiguration { get; }

        /// <summary>
        /// Gets or sets the ID of the view.
        /// </summary>
        public string Id
        {
            get { return this.id; }

            protected set
            {
                if (this.id != value)
                {
                    this.id = value;
                    NotifyPropertyChanged("Id");
                }
            }
        }

        /// <summary>
        /// Gets whether this control is shown within the window or in a popup.
        /// </summary>
        public bool ShowInWindow
        {
            // Only Window mode counts as windowed. Popup and None both report false.
            get { return (IndicationMode == IndicationMode.Window); }
        }

        /// <summary>
        /// Gets or sets the current view width in docked mode.
        /// </summary>
        public double CurrentWidth
        {
            get { return Config.CurrentWidth; }

            set
            {
                // Negative widths are ignored and leave the stored value unchanged. An equal value
                // raises no notification.
                if (Config.CurrentWidth != value && value >= 0)
                {
                    Config.CurrentWidth = value;
                    NotifyPropertyChanged("CurrentWidth");
                }
            }
        }

        /// <summary>
        /// Gets or sets the current height in docked mode.
        /// </summary>
        public double CurrentHeight
        {
            get
            {
                return Config.CurrentHeight;
            }

            set
            {
                if (Config.CurrentHeight != value && value >= 0)
                {
                    Config.CurrentHeight = value;
                    NotifyPropertyChanged("CurrentHeight");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IDockableView"/> can be floated out or not.
        /// </summary>
        public bool IsFloatAble
        {
            get
            {
                return Config.IsFloatAble;
            }

            set
            {
                if (Config.IsFloatAble != value)
                {
                    Config.IsFloatAble = value;
                    NotifyPropertyChanged("IsFloatAble");
                }
            }
        }

        /// <summary>
        /// Gets the width for the window when the view is in floating state.
        /// </summary>
        public double FloatingWidth
        {
            get
            {
                return this.Config.FloatingWindowWidth;
            }

            set
            {
                if (this.Config.FloatingWindowWidth != value && value >= 0)
                {
                    this.Config.FloatingWindowWidth = value;
                    this.NotifyPropertyChanged("FloatingWidth");
                }
            }
        }

        /// <summary>
        /// Gets or sets the floating minimum width.
        /// </summary>
        public double FloatingMinWidth
        {
            get
            {
                return this.Config.FloatingMinWidth;
            }

            set
            {
                if (this.Config.FloatingMinWidth != value && value >= 0)
                {
                    this.Config.FloatingMinWidth = value;
                    this.NotifyPropertyChanged("FloatingMinWidth");
                }
            }
        }

        /// <summary>
        /// Gets or sets the floating maximum width.
        /// </summary>
        public double FloatingMaxWidth
        {
            get
            {
                return this.Config.FloatingMaxWidth;
            }

            set
            {
                if (this.Config.FloatingMaxWidth != value && value >= 0)
                {
                    this.Config.FloatingMaxWidth = value;
                    this.NotifyPropertyChanged("FloatingMaxWidth");
                }
            }
        }

        /// <summary>
        /// Gets the height for the window when the view is in floating state.
        /// </summary>
        public double FloatingHeight
        {
            get
            {
                return this.Config.FloatingWindowHeigth;
            }

            set
            {
                if (this.Config.FloatingWindowHeigth != value && value >= 0)
                {
                    this.Config.FloatingWindowHeigth = value;
                    this.NotifyPropertyChanged("FloatingHeight");
                }
            }
        }

        /// <summary>
        /// Gets or sets the floating minimum height.
        /// </summary>
        public int FloatingMinHeight
        {
            get
            {
                return this.Config.FloatingMinHeight;
            }

            set
            {
                if (this.Config.FloatingMinHeight != value && value >= 0)
                {
                    this.Config.FloatingMinHeight = value;
                    this.NotifyPropertyChanged("FloatingMinHeight");
                }
            }
        }

        /// <summary>
        /// Gets or sets the floating maximum height.
        /// </summary>
        public int FloatingMaxHeight
        {
            get
            {
                return this.Config.FloatingMaxHeight;
            }
            set
            {
                if (this.Config.FloatingMaxHeight != value && value >= 0)
                {
                    this.Config.FloatingMaxHeight = value;
                    this.NotifyPropertyChanged("FloatingMaxHeight");
                }
            }
        }

        /// <summary>
        /// Gets the left position for the window when the view is in floating state.
        /// </summary>
        public double FloatingWindowLeft
        {
            get
            {
                if (this.IndicationMode != IndicationMode.Popup)
                {
                    return this.Config.FloatingWindowLeft;
                }
                else
                {
                    // In popup mode the stored left is an offset from the screen X of the point 24
                    // pixels right of this button's top-left corner, so the layout follows the
                    // button wherever the shell places it. For example, a stored 10 with the point
                    // at screen X 500 gives 510.
                    Point point = this.PointToScreen(new Point(24, 0));
                    return this.Config.FloatingWindowLeft + point.X;
                }
            }

            set
            {
                if (this.IndicationMode != IndicationMode.Popup)
                {
                    if (this.Config.FloatingWindowLeft != value)
                    {
                        this.Config.FloatingWindowLeft = value;
                        this.NotifyPropertyChanged("FloatingWindowLeft");
                    }
                }
                else
                {
                    // This reverses the getter. Subtracting the same screen point stores a
                    // button-relative offset, so the getter returns exactly the value set here
                    // while the button has not moved.
                    Point originPoint = this.PointToScreen(new Point(24, 0));
                    value -= originPoint.X;

                    if (this.Config.FloatingWindowLeft != value)
                    {
                        this.Config.FloatingWindowLeft = value;
                        this.NotifyPropertyChanged("FloatingWindowLeft");
                    }
                }
            }
        }

        /// <summary>
        /// Gets the top position for the window when the view is in floating state.
        /// </summary>
        public double FloatingWindowTop
        {
            get
            {
                if (this.IndicationMode != IndicationMode.Popup)
                {
                    return this.Config.FloatingWindowTop;
                }
                else
                {
                    // In popup mode the stored top is an offset from the screen Y of the point 46
                    // pixels above this button's top-left corner. For example, a stored 0 with the
                    // button at screen Y 900 gives 854.
                    Point point = this.PointToScreen(new Point(0, -46));
                    return this.Config.FloatingWindowTop + point.Y;
                }
            }

            set
            {
                if (this.IndicationMode != IndicationMode.Popup)
                {
                    if (this.Config.FloatingWindowTop != value)
                    {
                        this.Config.FloatingWindowTop = value;
                        this.NotifyPropertyChanged("FloatingWindowTop");
                    }
                }
                else
                {
                    // This reverses the getter, using the same 46 pixel upward origin, so a set
                    // followed by a get returns the same value while the button is still.
                    Point originPoint = this.PointToScreen(new Point(0, -46));
                    value -= originPoint.Y;

                    if (this.Config.FloatingWindowTop != value)
                    {
                        this.Config.FloatingWindowTop = value;
                        this.NotifyPropertyChanged("FloatingWindowTop");
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the view window is resizeable or not.
        /// </summary>
        public bool IsWindowResizeAble
        {
            get
            {
                return this.Config.IsWindowResizeAble;
            }

            set
            {
                if (this.Config.IsWindowResizeAble != value)
                {
                    this.Config.IsWindowResizeAble = value;
                    this.NotifyPropertyChanged("IsWindowResizeAble");
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="DockableViewConfiguration"/> for this view.
        /// </summary>
        private DockableViewConfiguration Config { get; set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes static members of the <see cref="IndicatorControl"/> class.
        /// </summary>
        static IndicatorControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IndicatorControl), new FrameworkPropertyMetadata(typeof(IndicatorControl)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IndicatorControl"/> class.
        /// </summary>
        protected IndicatorControl()
        {
            // The default Id comes from the instance hash code, so it differs between instances
            // and runs. A layout lookup can only match a stored entry after a derived class sets a
            // stable Id.
            this.Id = this.GetHashCode().ToString();
        }
        #endregion
        #region Implementation of IRegistrationAware

        /// <summary>
        /// Performs actions when the control is registered to the system.
        /// </summary>
        public virtual void OnRegistered()
        {
            if (this.IndicationMode == IndicationMode.Window)
            {
                RestoreLayout(this);
            }
        }
        #endregion

        #region Implementation of INotifyPropertyChanged

        /// <summary>
        /// Occurs when a property value was changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region Methods

        /// <summary>
        /// Called when the control is removed from the shell. The layout is written only when
        /// saveConfiguration is true.
        /// </summary>
        public virtual void OnUnregistered(bool saveConfiguration)
        {
            // The view is closed before saving. This detaches OpenedView from its popup or window
            // and removes the window event handlers before the configuration is stored.
            this.IsOpen = false;

            if (saveConfiguration)
            {
                SaveLayout();
            }
        }

        /// <summary>
        /// Restores the layout of this <see cref="IDockableView"/> based on the <see cref="LayoutConfiguration"/> provided.
        /// </summary>
        /// <param name="relativeElement">The element which is used as layout root</param>
        private void RestoreLayout(FrameworkElement relativeElement)
        {
            // The configuration is resolved only once. Later registrations reuse the same Config
            // object and only reapply it through ReloadLayout.
            if (Config == null)
            {
                // Load the station specific layout or (in case no config for this view exists) the global layout
                LayoutConfiguration layoutConfig = this.CategorizedConfiguration.LoadStationSpecificConfigurationFor<LayoutConfiguration>();

                // A station-specific layout that lacks an entry for this Id is replaced entirely
                // by the global layout. Station entries take precedence only when one exists for
                // this view.
                if (!layoutConfig.Configurations.Exists(e => e.Id == Id))
                {
                    layoutConfig = this.CategorizedConfiguration.LoadGlobalConfigurationFor<LayoutConfiguration>();
                }

                Config = layoutConfig.Configurations.Find(e => e.Id == Id);

                // If neither layout has an entry, the defaults are added to whichever layout was
                // loaded last and stored as global configuration. As a result, every station
                // starts from the same defaults on its next lookup.
                if (Config == null)
                {
                    DockableViewConfiguration dockableViewConfiguration = GetDefaultViewConfig();
                    dockableViewConfiguration.Id = Id;
                    Config = dockableViewConfiguration;
                    layoutConfig.Configurations.Add(dockableViewConfiguration);
                    this.CategorizedConfiguration.StoreGlobalConfigurationFor(layoutConfig);
                }
            }

            ReloadLayout();
        }

        /// <summary>
        /// Gets the default <see cref="DockableViewConfiguration"/> for this view.
        /// </summary>
        /// <returns></returns>
        protected virtual DockableViewConfiguration GetDefaultViewConfig()
        {
            DockableViewConfiguration defaultViewConfiguration = new DockableViewConfiguration();
            defaultViewConfiguration.Id = this.Id;
            defaultViewConfiguration.IsDockAble = true;
            defaultViewConfiguration.IsPanelResizeAble = true;
            defaultViewConfiguration.IsWindowResizeAble = true;
            defaultViewConfiguration.IsFloatAble = true;
            defaultViewConfiguration.CurrentWidth = 100;
            defaultViewConfiguration.CurrentHeight = 100;
            defaultViewConfiguration.DockedMinWidth = 20;
            defaultViewConfiguration.DockedMaxWidth = 1400;
            defaultViewConfiguration.DockedMinHeight = 20;
            defaultViewConfiguration.DockedMaxHeight = 400;
            defaultViewConfiguration.FloatingMinWidth = 20;
            defaultViewConfiguration.FloatingMaxWidth = 1400;
            defaultViewConfiguration.FloatingMinHeight = 20;
            defaultViewConfiguration.FloatingMaxHeight = 400;
            defaultViewConfiguration.FloatingWindowTop = double.MaxValue;
            defaultViewConfiguration.FloatingWindowLeft = double.MaxValue;
            defaultViewConfiguration.FloatingWindowHeigth = 200;
            defaultViewConfiguration.FloatingWindowWidth = 200;
            defaultViewConfiguration.CurrentState = DockAbleViewState.Floating;
            return defaultViewConfiguration;
        }

        /// <summary>
        /// Set the size of the <see cref="OpenedView"/> to requested height and width.
        /// </summary>
        /// <param name="width">The requested width.</param>
        /// <param name="height">The requested height.</param>
        public void SetSize(double width, double height)
        {
            if (OpenedView.Width != width)
            {
                OpenedView.Width = width;
            }

            // NaN means automatic sizing. The maximum is lifted so the content can grow, and NaN
            // is never written into the stored configuration.
            if (double.IsNaN(width))
            {
                OpenedView.MaxWidth = double.PositiveInfinity;
            }
            else
            {
                CurrentWidth = width;
            }

            if (height != OpenedView.Height)
            {
                OpenedView.Height = height;
            }

            // Same rule as for width: NaN lifts the maximum height and keeps the last stored
            // height.
            if (double.IsNaN(height))
            {
                OpenedView.MaxHeight = double.PositiveInfinity;
            }
            else
            {
                CurrentHeight = height;
            }
        }

        /// <summary>
        /// Sets the size of the <see cref="OpenedView"/> to requested height and width.
        /// </summary>
        /// <param name="width">The requested width.</param>
        /// <param name="height">The requested height.</param>
        /// <param name="windowWidth">The requested windows width (if view is in float state).</param>
        /// <param name="windowHeight">The requested window height (if view is in float state).</param>
        public void SetWindowSize(double width, double height, double windowWidth, double windowHeight)
        {
            // The floating window size is recorded before the content size. SetSize may also run
            // without these values, for example from ResizeToScreenResolution, which leaves the
            // window size untouched.
            FloatingHeight = windowHeight;
            FloatingWidth = windowWidth;
            SetSize(width, height);
        }

        /// <summary>
        /// Saves the layout for this element.
        /// </summary>
        private void SaveLayout()
        {
            // Config is only set by RestoreLayout, which runs only in Window mode. A control that
            // was never restored therefore has nothing to save and leaves the stored layout
            // unchanged.
            if (this.Config == null)
            {
                return;
            }

            // load the station specific layout
            LayoutConfiguration layoutConfig = this.CategorizedConfiguration.LoadStationSpecificConfigurationFor<LayoutConfiguration>();

            // remove the existing config
            DockableViewConfiguration oldConfig = layoutConfig.Configurations.Find(e => e.Id == Id);
            if (oldConfig != null)
            {
                layoutConfig.Configurations.Remove(oldConfig);
            }

            // add the current configuration
            layoutConfig.Configurations.Add(this.Config);
            // Saving always goes to the station-specific layout, even when the configuration was
            // first loaded from the global one. The global layout is written only when defaults
            // are created.
            this.CategorizedConfiguration.StoreStationSpecificConfigurationFor(layoutConfig);
        }

        /// <summary>
        /// Handles the click event.
        /// </summary>
        protected override void OnClick()
        {
            base.OnClick();
            // Each click toggles IsOpen. The property-changed callback then shows or closes the
            // view according to the new value.
            IsOpen = !IsOpen;
        }

        /// <summary>
        /// Reloads this layout.
        /// </summary>
#pragma warning disable CC0091 // Use static method
        protected virtual void ReloadLayout()
#pragma warning restore CC0091 // Use static method
        {
            // The floating limits are applied before the size, so the width and height assigned
            // below are bounded by them in the content's layout.
            OpenedView.MinHeight = FloatingMinHeight;
            OpenedView.MaxHeight = FloatingMaxHeight;
            OpenedView.MinWidth = FloatingMinWidth;
            OpenedView.MaxWidth = FloatingMaxWidth;

            // restore the view size
            CurrentWidth = Math.Max(CurrentWidth, this.MinWidth);
            CurrentWidth = Math.Min(CurrentWidth, this.MaxWidth);
            OpenedView.Width = CurrentWidth;

            // restore the view size
            CurrentHeight = Math.Max(CurrentHeight, this.MinHeight);
            CurrentHeight = Math.Min(CurrentHeight, this.MaxHeight);
            OpenedView.Height = CurrentHeight;

            // This runs last so that a restored size larger than the virtual screen is reduced
            // after all other clamping.
            ResizeToScreenResolution();
        }


        /// <summary>
        /// Sends an event for changes of the property given as a string to the shell.
        /// </summary>
        /// <param name="info">A string with the name of the changed property</param>
        protected void NotifyPropertyChanged(string info)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        private static void HandleIsOpenChanged(object dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            // The callback is static, so it checks the instance type and forwards to the instance
            // method.
            IndicatorControl indicatorControl = dependencyObject as IndicatorControl;
            if (indicatorControl == null)
            {
                return;
            }

            indicatorControl.OnIsOpenChanged();
        }
        private void HandleWindowLocationChanged(object sender, EventArgs e)
        {
            ChangePopupPosition();
        }

        private void HandleWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            ChangePopupPosition();
        }

        /// <summary>
        /// Checks width and height of the view and resets it, if they are bigger than the resolution of the screen.
        /// </summary>
        private void ResizeToScreenResolution()
        {
            // set desired size in terms of virtual screen dimensions
            double width = OpenedView.Width;
            double height = OpenedView.Height;

            // check the virtual screen height
            if (height > SystemParameters.VirtualScreenHeight)
            {
                if (SystemParameters.VirtualScreenHeight > OpenedView.MinHeight)
                {
                    // set the height to the virtual screen height
                    height = SystemParameters.VirtualScreenHeight;
                }
                else
                {
                    // set the height to the minimum height
                    height = OpenedView.MinHeight;
                }
            }

            // check the virtual screen width
            if (width > SystemParameters.VirtualScreenWidth)
            {
                if (SystemParameters.VirtualScreenWidth > OpenedView.MinWidth)
                {
                    // reduce the width of the view
                    width = SystemParameters.VirtualScreenWidth;
                }
                else
                {
                    // set the width to the minimum width
                    width = OpenedView.MinWidth;
                }
            }

            // SetSize also writes the result back into CurrentWidth and CurrentHeight, so a size
            // reduced for the screen is the one saved later.
            SetSize(width, height);
        }

        /// <summary>
        /// Function to synchronize the position of the window with the position of the popup.
        /// </summary>
        /// <remarks>
        /// This is a workaround for a WPF-Bug when the Popup is not synchronized with the window for certain actions. (E.g. minimize and maximize the window).
        /// </remarks>
        private void ChangePopupPosition()
        {
            // This returns when no popup is open. The window handlers are attached only while a
            // popup exists, but this guard also covers any event raised after it was closed.
            if (popupView == null)
            {
                return;
            }

            // The offset is moved by one pixel and back. Popup only recomputes its placement when
            // an offset changes, so this realigns it with the button after the owner window moves
            // or resizes, with no net change in value.
            double oldPos = popupView.HorizontalOffset;
            popupView.HorizontalOffset = oldPos + 1.0;
            popupView.HorizontalOffset = oldPos;
        }

        private void OnIsOpenChanged()
        {
            if (IsOpen)
            {
                ShowIndicationView();
            }
            else
            {
                CloseIndicationView();
            }
        }

        private void ShowIndicationView()
        {
            // Opening in None mode shows nothing and only runs the close path, which leaves no
            // stale popup or window behind.
            if (this.IndicationMode == IndicationMode.None)
            {
                CloseIndicationView();
                return;
            }

            if (this.IndicationMode == IndicationMode.Popup)
            {
                // The chrome wraps OpenedView. OpenedView can have only one visual parent, so the
                // close path clears the chrome's content before the view can be shown again.
                IndicatorPopupChrome chrome = new IndicatorPopupChrome();
                chrome.DataContext = this.DataContext;
                chrome.Content = this.OpenedView;
                chrome.CloseCommand = this.CloseOpenViewCommand;
                chrome.Header = this.OpenViewHeaderContent;

                // With StaysOpen set to false, a click outside closes the popup. Its Closed event
                // then sets IsOpen to false, keeping the property in step with what is shown.
                popupView = new Popup()
                {
                    PlacementTarget = this,
                    Placement = PlacementMode.Top,
                    Child = chrome,
                    StaysOpen = false,
                    AllowsTransparency = true
                };

                // The owner window's move and resize events keep the popup aligned with the
                // button. They are detached again when the view closes.
                Window win = Window.GetWindow(this);
                if (win != null)
                {
                    win.LocationChanged += HandleWindowLocationChanged;
                    win.SizeChanged += HandleWindowSizeChanged;
                }

                popupView.Closed += HandleViewClosed;
                popupView.IsOpen = true;
            }
            else if (this.IndicationMode == IndicationMode.Window)
            {
                // The window is created from the floating position and size, which are read
                // through the properties and therefore use the stored absolute values in Window
                // mode.
                windowView = new FloatingWindow(
                    null,
                    new Point(this.FloatingWindowLeft, this.FloatingWindowTop),
                    new Size(this.FloatingWidth, this.FloatingHeight),
                    this.IsWindowResizeAble,
                    this.CloseOpenViewCommand,
                    this)
                {
                    ShowInTaskbar = false,
                    Content = this.OpenedView,
                    Title = this.OpenViewHeaderContent,
                    DataContext = this.DataContext,
                    Owner = Window.GetWindow(this),
                    HeaderTemplate = this.WindowHeaderTemplate
                };

                // The default configuration stores double.MaxValue for both coordinates to mean
                // "never positioned". In that case the window is centered on its owner rather than
                // placed off screen at that coordinate.
                if (this.FloatingWindowLeft == double.MaxValue || this.FloatingWindowTop == double.MaxValue)
                {
                    windowView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
                else
                {
                    windowView.WindowStartupLocation = WindowStartupLocation.Manual;
                }

                // The style must be set explicitly because otherwise a new theme.xaml would be loaded
                // in the new window due to some bug in WPF, which then would mess up some streams.
                if (Application.Current != null)
                {
                    // If the style resource is not found, the window keeps its default style and
                    // is still shown.
                    Style floatWindowStyle = Application.Current.TryFindResource(IndicatorControlResourceKeys.FloatingWindowStyleKey) as Style;
                    if (floatWindowStyle != null)
                    {
                        windowView.Style = floatWindowStyle;
                    }
                }

                // Remove wpf scrollbar from catel mds, because this interfere with our own scroll bar
                windowView.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
                windowView.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
                // Closing the window by its own means resets IsOpen through this handler.
                windowView.Closed += HandleViewClosed;

                // Show is not modal, so the shell stays usable while the view is open.
                windowView.Show();
            }
        }

        private void HandleViewClosed(object sender, EventArgs e)
        {
            IsOpen = false;
        }

        private void CloseIndicationView()
        {
            if (popupView != null)
            {
                // The content is detached from the chrome so OpenedView has no parent and can be
                // placed in a new popup or window on the next open.
                IndicatorPopupChrome chrome = popupView.Child as IndicatorPopupChrome;
                if (chrome != null)
                {
                    chrome.Content = null;
                }

                popupView.Child = null;
                // The handler is removed before closing the popup. Otherwise the Closed event
                // would set IsOpen to false again while it is already changing.
                popupView.Closed -= HandleViewClosed;
                popupView.IsOpen = false;

                Window ownerWindow = Window.GetWindow(popupView);
                if (ownerWindow != null)
                {
                    ownerWindow.LocationChanged -= HandleWindowLocationChanged;
                    ownerWindow.SizeChanged -= HandleWindowSizeChanged;
                }

                // Clearing the field marks the popup as gone, so ChangePopupPosition and later
                // close calls do nothing.
                popupView = null;
            }

            if (windowView != null)
            {
                // The window's content is cleared for the same reason as the popup's, so
                // OpenedView can be reparented on the next open.
                windowView.Content = null;
                // The handler is detached before Close so that closing from here does not call
                // back into IsOpen.
                windowView.Closed -= HandleViewClosed;
                windowView.Close();
                windowView = null;
            }
        }
        #endregion

        private Popup popupView = null;

        private FloatingWindow windowView = null;

        private string id;
    }
}
