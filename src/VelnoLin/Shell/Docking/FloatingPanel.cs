/*
 * Hosts one dockable view in a templated panel with a header, a pin button, a drag thumb, a resize
 * thumb and a scroll viewer. It sizes the view along the docked axis through SizeContent.
 * SizeContent limits the size by the view's own minimum and maximum and by MaxItemSpace less the
 * thumb, margin, padding and any scroll bar, then sets the view and the scroll viewer to the
 * result. A press on the header followed by a move of 10 screen pixels, or a drag on the drag
 * thumb, raises Floated; a pin click raises Docked. Dragging the resize thumb resizes from the
 * size and point recorded when the drag started. _initialPoint links mouse down, move and up, and
 * OnApplyTemplate must run first so the part fields are set.
 */
using VelnoLin.Presentation.Common;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Docking.Events;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace VelnoLin.Shell.Docking
{
    /// <summary>
    /// An control that offers floating and docking capabilities.
    /// </summary>
    [TemplatePart(Name = "PART_DragArea", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_HeaderHost", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_PinButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_ResizeThumb", Type = typeof(Thumb))]
    [TemplatePart(Name = "PART_DragThumb", Type = typeof(Thumb))]
    [TemplatePart(Name = "PART_Content", Type = typeof(ScrollViewer))]
    public class FloatingPanel : HeaderedContentControl
    {
        #region Events

        /// <summary>
        /// Occurs when the pin button is clicked to dock the item.
        /// </summary>
        public event RoutedEventHandler Docked
        {
            add { AddHandler(DockedEvent, value); }
            remove { RemoveHandler(DockedEvent, value); }
        }

        /// <summary>
        /// Occurs when the item starts floating.
        /// </summary>
        public event FloatingEventHandler Floated
        {
            add { AddHandler(FloatEvent, value); }
            remove { RemoveHandler(FloatEvent, value); }
        }

        #endregion

        #region Dependency properties

        /// <summary>
        /// Bubbles up from the panel when the pin button is clicked; raised by OnClicked.
        /// </summary>
        public static readonly RoutedEvent DockedEvent =
           EventManager.RegisterRoutedEvent("Docked", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
           typeof(FloatingPanel));

        /// <summary>
        /// Bubbles with FloatingEventArgs; raised both by a header drag in OnMouseMove and by the
        /// drag thumb in OnDragStarted.
        /// </summary>
        public static readonly RoutedEvent FloatEvent =
            EventManager.RegisterRoutedEvent("Floated", RoutingStrategy.Bubble, typeof(FloatingEventHandler),
            typeof(FloatingPanel));

        /// <summary>
        /// Chooses which axis every sizing path works on: Left and Right size the width, Top and
        /// Bottom size the height.
        /// </summary>
        public static readonly DependencyProperty DockProperty =
            DependencyProperty.Register("Dock", typeof(Dock), typeof(FloatingPanel), new PropertyMetadata(Dock.Left));

        /// <summary>
        /// Defaults to NaN, and because NaN &gt; 0 is false, SizeContent applies no space cap until
        /// a real value is set.
        /// </summary>
        public static readonly DependencyProperty MaxItemSpaceProperty =
            DependencyProperty.Register("MaxItemSpace", typeof(double), typeof(FloatingPanel), new PropertyMetadata(double.NaN));

        public static readonly DependencyProperty CanDockProperty =
            DependencyProperty.Register("CanDock", typeof(bool), typeof(FloatingPanel), new PropertyMetadata(true));

        public static readonly DependencyProperty CanFloatProperty =
           DependencyProperty.Register("CanFloat", typeof(bool), typeof(FloatingPanel), new PropertyMetadata(true));

        public static readonly DependencyProperty CanResizeProperty =
           DependencyProperty.Register("CanResize", typeof(bool), typeof(FloatingPanel), new PropertyMetadata(true));

        /// <summary>
        /// Both header offsets default to NaN and are only stored and read through their CLR
        /// wrappers in this class.
        /// </summary>
        public static readonly DependencyProperty HorizontalHeaderOffsetProperty =
           DependencyProperty.Register("HorizontalHeaderOffset", typeof(double), typeof(FloatingPanel), new PropertyMetadata(double.NaN));

        public static readonly DependencyProperty VerticalHeaderOffsetProperty =
           DependencyProperty.Register("VerticalHeaderOffset", typeof(double), typeof(FloatingPanel), new PropertyMetadata(double.NaN));

        #endregion

        #region Fields

        /// <summary>
        /// Screen position of a header press that may still become a float; it is non-null only
        /// between OnMouseDown and the next float, mouse up or aborted move.
        /// </summary>
        private Point? _initialPoint;
        private ScrollViewer _contentPlaceHolder;
        private FrameworkElement _headerHost;
        private FrameworkElement _dragArea;
        private ButtonBase _pinButton;
        private Thumb _resizeThumb;
        private Thumb _dragThumb;
        /// <summary>
        /// Content size when a resize drag started; OnDragDelta adds the pointer movement to it,
        /// and OnDragCompleted resets it to Size.Empty.
        /// </summary>
        private Size _dragStartSize;
        /// <summary>
        /// Screen position of the pointer when a resize drag started, compared with the current
        /// screen position on each delta.
        /// </summary>
        private Point _dragStartPoint;

        #endregion

        #region CLR Properties

        /// <summary>
        /// Gets or sets the max size of the associated item space that can be occupied by the item.
        /// This includes the resize thumb, the content margin and the content padding.
        /// </summary>
        public double MaxItemSpace
        {
            get { return (double)GetValue(MaxItemSpaceProperty); }
            set { SetValue(MaxItemSpaceProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value for the offset of the header part of
        /// this control from the items owner top-left location.
        /// </summary>
        public double VerticalHeaderOffset
        {
            get { return (double)GetValue(VerticalHeaderOffsetProperty); }
            set { SetValue(VerticalHeaderOffsetProperty, value); }
        }
        /// <summary>
        /// Gets or sets the value for the offset of the header part of
        /// this control from the items owner top-left location.
        /// </summary>
        public double HorizontalHeaderOffset
        {
            get { return (double)GetValue(HorizontalHeaderOffsetProperty); }
            set { SetValue(HorizontalHeaderOffsetProperty, value); }
        }

        /// <summary>
        /// Gets or sets the side this control is docked to.
        /// </summary>
        public Dock Dock
        {
            get { return (Dock)GetValue(DockProperty); }
            set { SetValue(DockProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether this control can be resized.
        /// </summary>
        public bool CanResize
        {
            get { return (bool)GetValue(CanResizeProperty); }
            set { SetValue(CanResizeProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether this control can float.
        /// </summary>
        public bool CanFloat
        {
            get { return (bool)GetValue(CanFloatProperty); }
            set { SetValue(CanFloatProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether this control can be docked.
        /// </summary>
        public bool CanDock
        {
            get { return (bool)GetValue(CanDockProperty); }
            set { SetValue(CanDockProperty, value); }
        }

        /// <summary>
        /// Null until OnApplyTemplate runs, which is why SizeContent and
        /// GetContentPlaceHolderMargin check it.
        /// </summary>
        private ScrollViewer ContentPlaceHolder
        {
            get { return _contentPlaceHolder; }
            set { _contentPlaceHolder = value; }
        }

        private FrameworkElement HeaderHost
        {
            get { return _headerHost; }
            set { _headerHost = value; }
        }

        private FrameworkElement DragArea
        {
            get { return _dragArea; }
            set { _dragArea = value; }
        }

        private ButtonBase PinButton
        {
            get { return _pinButton; }
            set { _pinButton = value; }
        }

        private Thumb ResizeThumb
        {
            get { return _resizeThumb; }
            set { _resizeThumb = value; }
        }

        private Thumb DragThumb
        {
            get { return _dragThumb; }
            set { _dragThumb = value; }
        }

        private System.Windows.Size DragStartSize
        {
            get { return _dragStartSize; }
            set { _dragStartSize = value; }
        }

        private Point DragStartPoint
        {
            get { return _dragStartPoint; }
            set { _dragStartPoint = value; }
        }

        #endregion

        #region Overrides

        /// <inheritdoc/>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Each part is looked up by its declared name, and a part with the wrong type yields
            // null through the as cast.
            var contentPlaceHolder = GetTemplateChild("PART_Content") as ScrollViewer;
            var headerHost = GetTemplateChild("PART_HeaderHost") as FrameworkElement;
            var dragArea = GetTemplateChild("PART_DragArea") as FrameworkElement;
            var pinToggle = GetTemplateChild("PART_PinButton") as ButtonBase;
            var resizeThumb = GetTemplateChild("PART_ResizeThumb") as Thumb;
            var dragThumb = GetTemplateChild("PART_DragThumb") as Thumb;

            // A missing part is replaced by a new element that is not in the visual tree, so later
            // code can use the fields without null checks; such an element never lays out, so its
            // ActualWidth and ActualHeight stay 0.
            ContentPlaceHolder = contentPlaceHolder ?? new ScrollViewer();
            HeaderHost = headerHost ?? new FrameworkElement();
            DragArea = dragArea ?? new FrameworkElement();
            PinButton = pinToggle ?? new Button();
            ResizeThumb = resizeThumb ?? new Thumb();
            DragThumb = dragThumb ?? new Thumb();

            // Thickness of the resize thumb along the sizing axis, rounded up; it starts as the
            // width and is swapped for the height in the Top and Bottom cases.
            var s = 0d;

            if (ResizeThumb != null)
                s = Math.Ceiling(ResizeThumb.ActualWidth);

            // Without view characteristics there is nothing to size, so the template is applied
            // but no size is pushed.
            var content = Content as IDockAbleViewCharacteristics;

            if (content == null)
                return;

            // Re-applies the view's current size now that the real thumb and scroll viewer exist,
            // because their margin, padding and thumb size change the limits.
            switch (Dock)
            {
                case Dock.Left:
                    SizeContent(content, ((IFloatAbleViewCharacteristics)content).CurrentWidth, double.NaN, s,
                        GetContentPlaceHolderMargin());
                    break;
                case Dock.Top:
                    // For horizontal docking the thumb's height is the space it takes, e.g. an
                    // ActualHeight of 4.2 reserves 5.
                    s = ResizeThumb != null ? Math.Ceiling(ResizeThumb.ActualHeight) : 0d;
                    SizeContent(content, double.NaN, ((IFloatAbleViewCharacteristics)content).CurrentHeight, s,
                        GetContentPlaceHolderMargin());
                    break;
                case Dock.Right:
                    SizeContent(content, ((IFloatAbleViewCharacteristics)content).CurrentWidth, double.NaN, s,
                        GetContentPlaceHolderMargin());
                    break;
                case Dock.Bottom:
                    s = ResizeThumb != null ? Math.Ceiling(ResizeThumb.ActualHeight) : 0d;
                    SizeContent(content, double.NaN, ((IFloatAbleViewCharacteristics)content).CurrentHeight, s,
                        GetContentPlaceHolderMargin());
                    break;
            }
        }

        /// <summary>
        /// Called when the <see cref="MaxItemSpace"/> changed.
        /// </summary>
        /// <param name="maxItemSpace"></param>
        public void OnMaxSizeChanged(double maxItemSpace)
        {
            // A NaN argument keeps the current MaxItemSpace but still re-sizes the view against
            // it.
            if (!double.IsNaN(maxItemSpace))
                MaxItemSpace = maxItemSpace;

            var content = Content as IDockAbleViewCharacteristics;

            // Only docked, dockable views are limited; a floating view or a panel without a
            // FrameworkElement parent is left at its size.
            if (content == null || !content.IsDockAble) return;

            if (content.CurrentState == DockAbleViewState.Floating) return;

            if (!(Parent is FrameworkElement)) return;

            var resizeThumbSize = 0d;
            double width;

            // Re-runs SizeContent with the view's current size so the new cap takes effect, e.g. a
            // width of 400 with a new space of 300 is cut down.
            switch (Dock)
            {
                case Dock.Left:
                case Dock.Right:
                    width = ((IFloatAbleViewCharacteristics)content).CurrentWidth;
                    if (ResizeThumb != null)
                        resizeThumbSize = Math.Ceiling(ResizeThumb.ActualWidth);
                    SizeContent(content, width, double.NaN, resizeThumbSize,
                        GetContentPlaceHolderMargin());
                    break;
                case Dock.Top:
                case Dock.Bottom:
                    width = ((IFloatAbleViewCharacteristics)content).CurrentHeight;
                    if (ResizeThumb != null)
                        resizeThumbSize = Math.Ceiling(ResizeThumb.ActualHeight);
                    SizeContent(content, double.NaN, width, resizeThumbSize,
                        GetContentPlaceHolderMargin());
                    break;
            }
        }

        /// <inheritdoc/>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);

            // Any other content type is displayed but never sized by this panel.
            if (!(Content is IDockAbleViewCharacteristics content)) return;

            var resizeThumbSize = 0d;

            switch (Dock)
            {
                case Dock.Left:
                case Dock.Right:
                    if (ResizeThumb != null)
                        resizeThumbSize = Math.Ceiling(ResizeThumb.ActualWidth);
                    SizeContent(content, ((IFloatAbleViewCharacteristics)content).CurrentWidth, double.NaN, resizeThumbSize,
                        GetContentPlaceHolderMargin());
                    // For side docking the panel cannot be narrower than the view allows; Top and
                    // Bottom docking leave MinHeight unchanged.
                    MinWidth = content.MinWidth;
                    break;
                case Dock.Top:
                case Dock.Bottom:
                    if (ResizeThumb != null)
                        resizeThumbSize = Math.Ceiling(ResizeThumb.ActualHeight);
                    SizeContent(content, double.NaN, ((IFloatAbleViewCharacteristics)content).CurrentHeight, resizeThumbSize,
                        GetContentPlaceHolderMargin());
                    break;
            }
        }

        /// <inheritdoc/>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs args)
        {
            base.OnPreviewMouseLeftButtonDown(args);

            // Focus is only taken when it is not already inside the panel, so clicking into a
            // focused child keeps that child's focus.
            if (IsKeyboardFocusWithin)
                return;

            Focus();
        }

        /// <inheritdoc/>
        protected override void OnMouseDown(MouseButtonEventArgs args)
        {
            base.OnMouseDown(args);

            // Double clicks never start a float drag.
            if (args.ClickCount > 1)
                return;

            // Only presses inside the header host can start a float; presses on the content are
            // ignored here.
            if (!IsChildrenOfHeaderHost(args.OriginalSource as FrameworkElement))
                return;

            // PointToScreen throws when the element is not connected to a presentation source, so
            // the press is ignored while disconnected.
            if (PresentationSource.FromVisual(this) == null)
                return;

            if (!HasContent)
                return;

            // Stored in screen coordinates so the distance still holds when the pointer leaves the
            // panel while captured.
            _initialPoint = PointToScreen(args.GetPosition(this));
            // Capture keeps move and up events coming to this panel when the pointer leaves its
            // bounds.
            CaptureMouse();
            args.Handled = true;
        }

        /// <inheritdoc/>
        protected override void OnMouseMove(MouseEventArgs args)
        {
            base.OnMouseMove(args);

            // No pending header press: any leftover capture is dropped and the move is ignored.
            if (!_initialPoint.HasValue)
            {
                if (IsMouseCaptured)
                    ReleaseMouseCapture();
                return;
            }

            // The float decision needs a DockModel data context; without one the gesture is
            // abandoned and capture released.
            var dockModel = DataContext as DockModel;

            if (dockModel == null)
            {
                if (IsMouseCaptured)
                    ReleaseMouseCapture();
                return;
            }

            // Already floating views return early without clearing the pending press.
            if (dockModel.IsFloating)
                return;

            // The larger of the two axis distances is compared to 10, e.g. a move of (6, 8) stays
            // docked while (12, 3) floats.
            var position = PointToScreen(args.GetPosition(this));
            var dx = Math.Abs(position.X - _initialPoint.Value.X);
            var dy = Math.Abs(position.Y - _initialPoint.Value.Y);

            if (Math.Max(dx, dy) < 10)
                return;

            // When floating is not allowed the press stays pending, so a later move keeps being
            // measured but never raises Floated.
            if (!CanFloat)
                return;

            if (IsMouseCaptured)
                ReleaseMouseCapture();

            // Cleared before raising so a handler that moves the panel cannot trigger a second
            // float from the same press.
            _initialPoint = null;

            // Raised with a fixed point and true as its last argument, the same values used for
            // the drag thumb in OnDragStarted.
            var eventArgs = new FloatingEventArgs(FloatEvent, this, new Point(-13, -8), true);

            RaiseEvent(eventArgs);
        }

        /// <inheritdoc/>
        protected override void OnMouseLeave(MouseEventArgs mouseEventArgs)
        {
            base.OnMouseLeave(mouseEventArgs);
            // The leave event is marked handled for every leave, before the position check.
            mouseEventArgs.Handled = true;
            var p = mouseEventArgs.GetPosition(this);

            // A pointer reported strictly inside the panel's bounds is not treated as having left
            // it.
            if (p.Y < ActualHeight && p.Y > 0 && p.X < ActualWidth && p.X > 0)
                return;

            // The auto-hide host is reached through the nearest FloatingPanelAdorner ancestor;
            // without an adorner or DockHost nothing is hidden.
            var adorner = VisualTreeTools.FindParent<FloatingPanelAdorner>(this);

            if (adorner?.DockHost == null) return;

            // Leaving the panel passes true, unlike the click path in OnMouseUp, which passes
            // false.
            adorner.DockHost.HideAutoHiddenView(adorner.DataContext as DockModel, true);
        }

        /// <inheritdoc/>
        protected override void OnMouseUp(MouseButtonEventArgs mouseButtonEventArgs)
        {
            base.OnMouseUp(mouseButtonEventArgs);
            mouseButtonEventArgs.Handled = true;

            // An up without a pending press or without capture only cleans up both pieces of
            // state.
            if (!_initialPoint.HasValue || !IsMouseCaptured)
            {
                if (IsMouseCaptured)
                    ReleaseMouseCapture();
                _initialPoint = null;
                return;
            }

            // Capture is released before measuring, since the press gesture ends here either way.
            ReleaseMouseCapture();

            var position = PointToScreen(mouseButtonEventArgs.GetPosition(this));
            var dx = Math.Abs(position.X - _initialPoint.Value.X);
            var dy = Math.Abs(position.Y - _initialPoint.Value.Y);

            // A release less than 1 screen pixel from the press counts as a click on the header
            // and hides the auto-hidden view with false.
            if (Math.Max(dx, dy) < 1)
            {
                var adorner = VisualTreeTools.FindParent<FloatingPanelAdorner>(this);

                if (adorner != null && adorner.DockHost != null)
                    adorner.DockHost.HideAutoHiddenView(adorner.DataContext as DockModel, false);
            }

            _initialPoint = null;
        }

        #endregion

        #region Class event handlers

        /// <summary>
        /// Forwards a click to the instance's OnClicked when the sender is a FloatingPanel; other
        /// senders are ignored.
        /// </summary>
        private static void HandleClickEvent(object sender, object args)
        {
            if (!(sender is FloatingPanel item))
                return;

            item.OnClicked((RoutedEventArgs)args);
        }

        private static void HandleDragCompleted(object sender, object args)
        {
            if (!(sender is FloatingPanel item))
                return;

            item.OnDragCompleted((DragCompletedEventArgs)args);
        }

        /// <summary>
        /// The drag handlers forward to the matching instance method and cast the arguments to the
        /// thumb event type; a sender that is not a FloatingPanel is ignored.
        /// </summary>
        private static void HandleDragDelta(object sender, object args)
        {
            var item = sender as FloatingPanel;

            if (item == null)
                return;

            item.OnDragDelta((DragDeltaEventArgs)args);
        }

        private static void HandleDragStarted(object sender, object args)
        {
            var item = sender as FloatingPanel;

            if (item == null)
                return;

            item.OnDragStarted((DragStartedEventArgs)args);
        }

        /// <summary>
        /// The scroll viewer that raised the event is taken from OriginalSource so OnScrollChanged
        /// can ignore scroll viewers inside the content.
        /// </summary>
        private static void HandleScrollChangedEvent(object sender, object eventArgs)
        {
            var item = sender as FloatingPanel;

            if (item == null)
                return;

            item.OnScrollChanged(((RoutedEventArgs)eventArgs).OriginalSource as ScrollViewer, (ScrollChangedEventArgs)eventArgs);
        }

        #endregion

        /// <summary>
        /// Walks visual parents from the element upward and returns true on reaching HeaderHost,
        /// false on reaching this panel, the root, or a parent that is not a FrameworkElement.
        /// </summary>
        private bool IsChildrenOfHeaderHost(FrameworkElement child)
        {
            if (child == null)
                return false;

            var parent = child;

            while (parent != null)
            {
                if (parent == HeaderHost)
                    return true;

                var lastParent = parent;

                // Parents that are plain visuals become null through the as cast, which ends the
                // walk with false.
                parent = VisualTreeHelper.GetParent(lastParent) as FrameworkElement;

                if (parent == this) return false;

                if (parent == HeaderHost) return true;

                if (parent == null) return false;
            }

            return false;
        }

        /// <summary>
        /// Called by the class scroll handler with real event arguments and by SizeContent with
        /// null arguments after it sets a new size. It grows the scroll viewer to remove scrolling
        /// and shrinks it back once the extra space is no longer needed.
        /// </summary>
        private void OnScrollChanged(ScrollViewer sender, ScrollChangedEventArgs args)
        {
            if (sender != ContentPlaceHolder)
                return;

            var content = Content as IDockAbleViewCharacteristics;

            if (content == null)
                return;

            // A NaN width means the scroll viewer sizes itself, so only an explicit width is
            // adjusted.
            if (!double.IsNaN(ContentPlaceHolder.Width))
            {
                // Horizontal scrolling while wider than the viewport means a vertical scroll bar
                // took space; the width is widened by the scrollable amount so the view fits
                // again.
                if (sender.ScrollableWidth > 0 && ContentPlaceHolder.Width > ContentPlaceHolder.ViewportWidth)
                {
                    ContentPlaceHolder.Width = ((IFloatAbleViewCharacteristics)content).CurrentWidth + ContentPlaceHolder.ScrollableWidth +
                                               ContentPlaceHolder.Padding.Left + ContentPlaceHolder.Padding.Right;
                    ContentPlaceHolder.UpdateLayout();

                    var resizeThumbSize = 0d;

                    if (ResizeThumb != null)
                        resizeThumbSize = Math.Ceiling(ResizeThumb.ActualWidth);

                    // The re-cap only runs for real scroll events; calls from SizeContent pass
                    // null, which stops SizeContent and this method from calling each other in a
                    // loop.
                    if (args != null && MaxItemSpace > resizeThumbSize)
                    {
                        // Cap is the smaller of the space left after the thumb and the view's
                        // MaxWidth, e.g. space 300, thumb 5 and MaxWidth 250 give 250.
                        var c = Math.Min(MaxItemSpace - resizeThumbSize, content.MaxWidth);

                        if (ContentPlaceHolder.Width > c)
                            SizeContent(content, double.MaxValue, double.NaN, resizeThumbSize, GetContentPlaceHolderMargin());
                    }
                }

                // With no horizontal scrolling and no vertical scroll bar shown, any width beyond
                // the view's width plus padding is removed again.
                if (sender.ScrollableWidth <= 0 &&
                    ContentPlaceHolder.Width > ((IFloatAbleViewCharacteristics)content).CurrentWidth &&
                    ContentPlaceHolder.ComputedVerticalScrollBarVisibility == Visibility.Collapsed)
                {
                    ContentPlaceHolder.Width = ((IFloatAbleViewCharacteristics)content).CurrentWidth + ContentPlaceHolder.Padding.Left + ContentPlaceHolder.Padding.Right;
                    ContentPlaceHolder.UpdateLayout();
                }
            }

            // Height is only adjusted when the scroll viewer has an explicit height.
            if (double.IsNaN(ContentPlaceHolder.Height))
                return;

            // Vertical scrolling while taller than the viewport grows the height by the scrollable
            // amount.
            if (sender.ScrollableHeight > 0 && ContentPlaceHolder.Height > ContentPlaceHolder.ViewportHeight)
            {
                ContentPlaceHolder.Height = ((IFloatAbleViewCharacteristics)content).CurrentHeight + ContentPlaceHolder.ScrollableHeight;
                ContentPlaceHolder.UpdateLayout();
            }

            // While vertical scrolling remains, the shrink step below is skipped.
            if (sender.ScrollableHeight > 0) return;

            // Without vertical scrolling or a horizontal scroll bar, the height is reset to the
            // view's current height.
            if (ContentPlaceHolder.Height > ContentPlaceHolder.ViewportHeight &&
                ContentPlaceHolder.ComputedHorizontalScrollBarVisibility == Visibility.Collapsed)
            {
                ContentPlaceHolder.Height = ((IFloatAbleViewCharacteristics)content).CurrentHeight;
                ContentPlaceHolder.UpdateLayout();
            }
        }

        /// <summary>
        /// Only a click that originates from the pin button becomes Docked; other button clicks in
        /// the template pass through unhandled.
        /// </summary>
        private void OnClicked(RoutedEventArgs args)
        {
            if (args.OriginalSource != PinButton)
                return;

            args.Handled = true;

            var eventArgs = new RoutedEventArgs(DockedEvent, this);

            RaiseEvent(eventArgs);
        }

        /// <summary>
        /// Only the resize thumb's drag is finished here; drags from other thumbs are left
        /// unhandled.
        /// </summary>
        private void OnDragCompleted(DragCompletedEventArgs args)
        {
            if (args.OriginalSource != ResizeThumb)
                return;

            // Size.Empty has negative infinite width and height, so a delta without a new start is
            // raised to 0 and then to the view's minimum by SizeContent.
            DragStartSize = Size.Empty;

            args.Handled = true;
        }

        /// <summary>
        /// Converts resize thumb movement into a new view size along the docked axis.
        /// </summary>
        private void OnDragDelta(DragDeltaEventArgs args)
        {
            if (args.OriginalSource != ResizeThumb) return;

            args.Handled = true;

            var content = Content as IDockAbleViewCharacteristics;

            if (content == null)
                return;

            // The pointer is read in screen coordinates to match DragStartPoint, not taken from
            // the thumb's own change values.
            var position = PointToScreen(Mouse.GetPosition(this));
            var resizeThumbSize = 0d;
            double delta;

            switch (Dock)
            {
                case Dock.Left:
                case Dock.Right:
                    // For Right docking the sign is flipped so dragging away from the docked edge
                    // still grows the view, e.g. start 200 at X 500 and pointer at 530 gives 230
                    // on Left and 170 on Right.
                    delta = position.X - DragStartPoint.X;
                    if (Dock == Dock.Right)
                        delta *= -1;
                    if (ResizeThumb != null)
                        resizeThumbSize = Math.Ceiling(ResizeThumb.ActualWidth);
                    // Every delta resizes from the start size, so the result depends only on where
                    // the pointer is now.
                    SizeContent(content, DragStartSize.Width + delta, double.NaN, resizeThumbSize, GetContentPlaceHolderMargin());
                    break;
                case Dock.Top:
                case Dock.Bottom:
                    delta = position.Y - DragStartPoint.Y;
                    if (Dock == Dock.Bottom)
                        delta *= -1;
                    if (ResizeThumb != null)
                        resizeThumbSize = Math.Ceiling(ResizeThumb.ActualHeight);
                    SizeContent(content, double.NaN, DragStartSize.Height + delta, resizeThumbSize, GetContentPlaceHolderMargin());
                    break;
            }
        }

        /// <summary>
        /// Applies one dimension to the view and its scroll viewer; pass NaN for the dimension to
        /// leave alone. The value is limited to 0 and up, then to the cap, then raised to the
        /// view's minimum.
        /// </summary>
        private void SizeContent(IDockAbleViewCharacteristics content, double width, double height, double resizeThumbSize, Thickness contentMargin)
        {
            // NaN passes through so it can mark the unused axis; negative values become 0.
            width = double.IsNaN(width) ? width : Math.Max(0d, width);
            height = double.IsNaN(height) ? height : Math.Max(0d, height);

            if (!double.IsNaN(width))
            {
                // Starts from the view's MaxWidth and lowers it when MaxItemSpace is set and the
                // scroll viewer exists.
                var max = content.MaxWidth;

                if (MaxItemSpace > 0 && ContentPlaceHolder != null)
                {
                    // Width taken by a vertical scroll bar, read as the gap between the scroll
                    // viewer's width and its viewport.
                    var scrollBarSpace = ContentPlaceHolder.Width - ContentPlaceHolder.ViewportWidth;

                    // A zero viewport means layout has not run yet, so no scroll bar space is
                    // assumed.
                    if (Math.Abs(ContentPlaceHolder.ViewportWidth) < 0.0001)
                        scrollBarSpace = 0d;

                    var cm = ContentPlaceHolder.Padding;

                    // Without a shown scroll bar or a usable gap, the cap is the space less thumb,
                    // margins and padding, e.g. 300 - 5 - 2 - 2 - 4 - 4 = 283.
                    if (ContentPlaceHolder.ComputedVerticalScrollBarVisibility == Visibility.Collapsed ||
                        double.IsInfinity(scrollBarSpace) || double.IsNaN(scrollBarSpace))
                    {
                        max = Math.Min(MaxItemSpace - resizeThumbSize - contentMargin.Left - contentMargin.Right -
                                       cm.Left - cm.Right, max);
                    }
                    else
                    {
                        // When a vertical scroll bar is shown, the system scroll bar width is also
                        // kept free.
                        max = Math.Min(MaxItemSpace - resizeThumbSize - SystemParameters.VerticalScrollBarWidth - contentMargin.Left -
                                       contentMargin.Right - cm.Left - cm.Right, max);
                    }
                }

                // Minimum wins over maximum: a MinWidth of 300 with a cap of 283 yields 300.
                width = Math.Min(width, max);
                width = Math.Max(width, content.MinWidth);
            }
            else if (!double.IsNaN(height))
            {
                var max = content.MaxHeight;

                // The height cap also uses MaxItemSpace less the thumb and the margin when
                // MaxItemSpace is positive, then the view's MinHeight wins over it.
                if (MaxItemSpace > 0)
                    max = Math.Min(MaxItemSpace - resizeThumbSize - contentMargin.Left - contentMargin.Right, max);

                height = Math.Min(height, max);
                height = Math.Max(height, content.MinHeight);
            }

            ((IFloatAbleViewCharacteristics)content).SetSize(width, height);

            // Before the template is applied only the view is sized.
            if (ContentPlaceHolder == null) return;

            if (!double.IsNaN(width))
            {
                // The scroll viewer is made the view's width plus its horizontal padding, e.g. 283
                // + 4 + 4 = 291.
                ContentPlaceHolder.Width = width + ContentPlaceHolder.Padding.Left + ContentPlaceHolder.Padding.Right;
                ContentPlaceHolder.UpdateLayout();

                // Layout is updated first so OnScrollChanged reads current scroll values; null
                // arguments stop it from calling SizeContent again.
                OnScrollChanged(ContentPlaceHolder, null);
            }
            else if (!double.IsNaN(height))
            {
                ContentPlaceHolder.Height = height;
                ContentPlaceHolder.UpdateLayout();

                OnScrollChanged(ContentPlaceHolder, null);
            }
        }

        /// <summary>
        /// Margin used in the size limits; zero until the template supplies a scroll viewer.
        /// </summary>
        private Thickness GetContentPlaceHolderMargin()
        {
            if (ContentPlaceHolder == null)
                return new Thickness(0);

            return ContentPlaceHolder.Margin;
        }

        /// <summary>
        /// A drag on the drag thumb raises Floated when floating is allowed; a drag on the resize
        /// thumb records where resizing starts.
        /// </summary>
        private void OnDragStarted(DragStartedEventArgs args)
        {
            // When CanFloat is false, a drag-thumb drag is not handled here and falls through to
            // the resize check, which ignores it.
            if (args.OriginalSource == DragThumb && CanFloat)
            {
                args.Handled = true;

                var eventArgs = new FloatingEventArgs(FloatEvent, this, new Point(-13, -8), true);

                RaiseEvent(eventArgs);

                return;
            }

            if (args.OriginalSource != ResizeThumb)
                return;

            args.Handled = true;

            // The resize start state is recorded only when CanResize is true; when
            // it is false, later deltas use the default size and point.
            if (!CanResize)
                return;

            // The start size is read from the content's explicit Width and Height, so content that
            // is not a FrameworkElement records nothing.
            var elm = Content as FrameworkElement;

            if (elm == null)
                return;

            // These are the values OnDragDelta adds the pointer movement to.
            DragStartSize = new Size(elm.Width, elm.Height);
            // Stored in screen coordinates, the same space OnDragDelta reads the pointer in.
            DragStartPoint = PointToScreen(Mouse.GetPosition(this));
        }
    }
}
