using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Evvovik.Presentation.Reporting
{
    /// <summary>
    /// A more controllable DocumentViewer
    ///
    /// If a user zooms by mouse wheel the zoom will be done on the mouse position
    /// => Zoom to user's region of interest
    /// </summary>
    public class CustomDocumentViewer : DocumentViewer
    {
        public static readonly DependencyProperty ShowSearchBarProperty =
            DependencyProperty.Register("ShowSearchBar", typeof(bool), typeof(CustomDocumentViewer), new PropertyMetadata(true, HandleShowSearchBarChanged));

        public static readonly DependencyProperty PrintCommandProperty =
            DependencyProperty.Register("PrintCommand", typeof(ICommand), typeof(CustomDocumentViewer));

        /// <summary>
        /// Lets GetScrollViewer reach DocumentViewer's non-public ScrollViewer property.
        /// </summary>
        private const BindingFlags BINDING_FLAGS = BindingFlags.NonPublic | BindingFlags.Instance;

        private ContentControl findToolBarHost;
        /// <summary>
        /// Target offsets worked out by HandleZoom. They are applied on the scroll viewer's next
        /// ScrollChanged.
        /// </summary>
        private double _horizontalOffset;
        private double _verticalOffset;
        /// <summary>
        /// Mouse position in scroll-viewer coordinates, taken on right-click. It becomes the zoom
        /// center when zoom comes from the context menu, since the mouse is then over the menu.
        /// Null when no menu is pending.
        /// </summary>
        public Point? OpeningPosition { get; set; }

        public ICommand PrintCommand
        {
            get { return (ICommand) GetValue(PrintCommandProperty); }
            set { SetValue(PrintCommandProperty, value); }
        }

        public bool ShowSearchBar
        {
            get { return (bool) GetValue(ShowSearchBarProperty); }
            set { SetValue(ShowSearchBarProperty, value); }
        }

        /// <summary>
        /// Reads the private ScrollViewer by reflection. Returns null if the property is missing or
        /// reading it throws, so every caller must handle null.
        /// </summary>
        public ScrollViewer GetScrollViewer()
        {
            try
            {
                return typeof(DocumentViewer).GetProperty(
                    "ScrollViewer",
                    BINDING_FLAGS).GetValue(this, null) as ScrollViewer;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A template without the find toolbar part gets a detached ContentControl, so
            // visibility changes still have a target.
            findToolBarHost = GetTemplateChild("PART_FindToolBarHost") as ContentControl ?? new ContentControl();
            // Applies a ShowSearchBar value that may have been set before the template existed.
            OnShowSearchBarChanged();
        }

        protected override void OnDecreaseZoomCommand()
        {
            HandleZoom(ZoomDirection.Decrease);
        }

        protected override void OnPrintCommand()
        {
            // Prevent exception downstream when Execute() is invoked.
            if (PrintCommand == null)
            {
                base.OnPrintCommand();
            }
            else if (PrintCommand.CanExecute(null))
            {
                PrintCommand.Execute(null);
            }
        }

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            // Forward this method.
            base.OnContextMenuOpening(e);

            OpeningPosition = GetMousePosition();
        }

        protected override void OnIncreaseZoomCommand()
        {
            HandleZoom(ZoomDirection.Increase);
        }

        protected override void OnContextMenuClosing(ContextMenuEventArgs e)
        {
            // Forward this method.
            base.OnContextMenuOpening(e);

            // Unsubscribe first. Might not be subscribed. There is no "IsSubscribed()" method.
            CompositionTarget.Rendering -= HandleContextMenuClosing;

            // Subscribe ones.
            CompositionTarget.Rendering += HandleContextMenuClosing;
        }

        private static void HandleShowSearchBarChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is CustomDocumentViewer documentViewer))
            {
                return;
            }

            documentViewer.OnShowSearchBarChanged();
        }

        private void OnShowSearchBarChanged()
        {
            // Property changes made before OnApplyTemplate find no host yet. OnApplyTemplate
            // applies the value later.
            if (findToolBarHost == null)
            {
                return;
            }

            findToolBarHost.Visibility = ShowSearchBar ? Visibility.Visible : Visibility.Collapsed;
        }

        private Point? GetMousePosition()
        {
            var scrollViewer = GetScrollViewer();

            return scrollViewer == null ? null : (Point?)Mouse.GetPosition(scrollViewer);
        }

        /// <summary>
        /// Runs on the next rendering pass after the menu closes, so a zoom command raised from the
        /// menu can still read OpeningPosition. It removes itself so it runs only once.
        /// </summary>
        private void HandleContextMenuClosing(object sender, EventArgs e)
        {
            CompositionTarget.Rendering -= HandleContextMenuClosing;
            OpeningPosition = null;
        }

        /// <summary>
        /// Zooms through the base viewer. If Ctrl is held or the menu supplied a point, it then
        /// shifts the scroll offsets so the content under that point stays in place.
        /// </summary>
        private void HandleZoom(ZoomDirection direction)
        {
            // Keep initial zoom and compare it with the zoom after the zoom is done.
            var initZoom = Zoom;

            // If you scroll to zoom the mouse position is used for zooming center.
            var zoomCenter = GetMousePosition();

            // If you click the zoom button your mouse position is not defined.
            // Store the mouse position at right click: opening the ContextMenu.
            if (OpeningPosition != null)
            {
                zoomCenter = OpeningPosition.Value;
            }

            // Let Document viewer change zoom
            switch (direction)
            {
                case ZoomDirection.Decrease:
                    base.OnDecreaseZoomCommand();
                    break;
                case ZoomDirection.Increase:
                    base.OnIncreaseZoomCommand();
                    break;
                default:
                    // Reached only by a value outside the two enum members, such as a cast
                    // integer.
                    throw new ArgumentOutOfRangeException(nameof(direction));
            }

            // Only fix position if (1) ctrl button is pressed or (2) opening-position != null
            // (zoom button control has been clicked)
            if (Keyboard.IsKeyDown(Key.LeftCtrl) ||
                Keyboard.IsKeyDown(Key.RightCtrl) ||
                OpeningPosition != null)
            {
                if (zoomCenter != null)
                {
                    var mouseX = Math.Round(zoomCenter.Value.X, 2);
                    var mouseY = Math.Round(zoomCenter.Value.Y, 2);

                    // Extra shift needed to keep the point fixed. Example: mouseX 200, zoom 100 to
                    // 150: 200 / 100 * 150 = 300, minus 200 gives 100.
                    var mouseXAfterZoom = (Math.Round(mouseX / initZoom * Zoom, 2)) - mouseX;
                    var mouseYAfterZoom = (Math.Round(mouseY / initZoom * Zoom, 2)) - mouseY;

                    // Continuing the example: HorizontalOffset 400 scales to 600, plus 100 gives
                    // 700. Content point 6 (600 / 100) at zoom 150 is 900, and 900 - 700 leaves it
                    // at mouse x 200.
                    _horizontalOffset = Math.Round(HorizontalOffset / initZoom * Zoom, 2) + mouseXAfterZoom;
                    _verticalOffset = Math.Round(VerticalOffset / initZoom * Zoom, 2) + mouseYAfterZoom;

                    // Offsets are applied on the next ScrollChanged, after the base zoom has
                    // updated the scroll extent.
                    FixScrollPosition();
                }
            }

            // Reset opening position after handling of zooming
            OpeningPosition = null;
        }

        private void FixScrollPosition()
        {
            var scrollViewer = GetScrollViewer();

            if (scrollViewer != null)
            {
                // Remove before add, so repeated zooms leave a single subscription.
                scrollViewer.ScrollChanged -= HandleChanged;
                scrollViewer.ScrollChanged += HandleChanged;
            }
        }

        private void HandleChanged(object sender, ScrollChangedEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;

            if (scrollViewer != null)
            {
                // One-shot handler: it applies the pending offsets only once.
                scrollViewer.ScrollChanged -= HandleChanged;
            }

            // Not smaller than 0
            HorizontalOffset = Math.Max(_horizontalOffset, 0);
            VerticalOffset = Math.Max(_verticalOffset, 0);
        }

        public enum ZoomDirection
        {
            Decrease,
            Increase
        }
        
    }
}
