/*
 * Shows a dock model's view in a FloatingPanel beside the adorned element, with its size and
 * position set by the dock host's dock side. The constructor builds the panel from the model and
 * host settings, optionally wraps it in an animation host, and adds that single visual as the
 * adorner's child. Mouse enter cancels closing on the host. Mouse leave, lost keyboard focus and
 * closing popups ask the host to hide the auto-hidden view when CanClose allows it. Static class
 * handlers forward float and dock events to DockHost and track open popups, so that focus moving
 * into a popup does not close the panel. Disconnect tears everything down and leaves the instance
 * unusable.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Shell.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Docking.Events;

namespace VelnoLin.Shell.Docking
{
    public class FloatingPanelAdorner : Adorner
    {
        /// <summary>
        /// Set by the popup, context-menu and icon-button class handlers. While true, losing
        /// keyboard focus never closes the panel.
        /// </summary>
        private bool _isPopupOpen;
        private DockHost _dockHost;
        private FloatingPanel _panel;
        private IDockModel _model;
        /// <summary>
        /// Holds the one visual added by the constructor, either the panel or the animation host.
        /// Disconnect sets it to null, and VisualChildrenCount then reports zero.
        /// </summary>
        private VisualCollection _visualChildren;
        /// <summary>
        /// Non-null only when animateContent was true. In that case it is the visual child, and the
        /// panel is its content.
        /// </summary>
        private FloatingPanelAnimationHost _animationHost;

        /// <summary>
        /// Class handlers run for every instance and receive routed events raised inside it, with
        /// the adorner as sender. An icon-button click is treated the same as a popup opening.
        /// </summary>
        static FloatingPanelAdorner()
        {
            EventManager.RegisterClassHandler(typeof(FloatingPanelAdorner), FloatingPanel.FloatEvent, new FloatingEventHandler(HandleFloated));
            EventManager.RegisterClassHandler(typeof(FloatingPanelAdorner), FloatingPanel.DockedEvent, new RoutedEventHandler(HandleDocked));
            EventManager.RegisterClassHandler(typeof(FloatingPanelAdorner), DockableViewPopup.PopupOpenedEvent, new RoutedEventHandler(HandlePopupOpened));
            EventManager.RegisterClassHandler(typeof(FloatingPanelAdorner), DockableViewPopup.PopupClosedEvent, new RoutedEventHandler(HandlePopupClosed));
            EventManager.RegisterClassHandler(typeof(FloatingPanelAdorner), DockableViewIconButton.ClickedEvent, new RoutedEventHandler(HandlePopupOpened));
            EventManager.RegisterClassHandler(typeof(FloatingPanelAdorner), DockableViewContextMenu.PopupOpenedEvent, new RoutedEventHandler(HandlePopupOpened));
            EventManager.RegisterClassHandler(typeof(FloatingPanelAdorner), DockableViewContextMenu.PopupClosedEvent, new RoutedEventHandler(HandlePopupClosed));
        }

        public FloatingPanelAdorner(UIElement adornedElement, DockHost dockHost, IDockModel model, Point itemOffset, Style style,
            bool animateContent)
            : base(adornedElement)
        {
            DockHost = dockHost;
            Model = model;
            // Bindings inside the panel resolve against the model.
            DataContext = model;
            
            VisualChildren = new VisualCollection(this);
            IsPopupOpen = false;

            FloatingPanel panel = new FloatingPanel();
            panel.HorizontalHeaderOffset = itemOffset.X;
            panel.VerticalHeaderOffset = itemOffset.Y;
            panel.Dock = DockHost.Dock;
            panel.HeaderTemplate = DockHost.DockItemHeaderTemplate;
            panel.MaxItemSpace = DockHost.MaxDockedItemSpace;
            panel.Content = model.View;
            panel.CanDock = model.IsDockAble;
            panel.CanFloat = model.IsFloatAble;
            panel.CanResize = model.IsPanelResizeAble;
            _panel = panel;

            // A null style keeps the panel's default style.
            if (style != null)
            {
                _panel.Style = style;
            }

            if (animateContent)
            {
                _animationHost = new FloatingPanelAnimationHost();
                _animationHost.Content = _panel;
            }

            Visual visual = null;
            
            if (_animationHost != null)
            {
                visual = _animationHost;
            }
            else
            {
                visual = _panel;
            }

            // The handler is attached to the panel, not the adorner. Disconnect removes it.
            _panel.LostKeyboardFocus += HandleLostKeyboardFocus;

            VisualChildren.Add(visual);

            // Fixes only the dimension along the docked edge to the host's size. For example, a
            // Left-docked host of 300x800 gives Height = 800, and the width is left to
            // measurement.
            Dock dock = _panel.Dock;

            switch (dock)
            {
                case Dock.Left:
                    Height = DockHost.RenderSize.Height;
                    break;

                case Dock.Top:
                    Width = DockHost.RenderSize.Width;
                    break;

                case Dock.Right:
                    Height = DockHost.RenderSize.Height;
                    break;

                case Dock.Bottom:
                    Width = DockHost.RenderSize.Width;
                    break;
            }
        }

        /// <summary>
        /// False while the panel holds keyboard focus. If focus is elsewhere in the dock host, the
        /// panel can close only when the mouse is not over it. In every other case, including after
        /// Disconnect, it returns true.
        /// </summary>
        public bool CanClose
        {
            get
            {
                if (_panel != null)
                {
                    if (_panel.IsKeyboardFocusWithin)
                    {
                        return false;
                    }

                    if (DockHost.IsKeyboardFocusWithin)
                    {
                        return !_panel.IsMouseOver;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Mirrors the dock host's content alignment.
        /// </summary>
        public HorizontalAlignment HorizontalContentAlignment
        {
            get { return DockHost.HorizontalContentAlignment; }
        }

        public VerticalAlignment VerticalContentAlignment
        {
            get { return DockHost.VerticalContentAlignment; }
        }

        /// <summary>
        /// Write-only. After Disconnect the value is ignored because _panel is null.
        /// </summary>
        public double HorizontalHeaderOffset
        {
            set
            {
                if (_panel != null)
                {
                    _panel.HorizontalHeaderOffset = value;
                }
            }
        }

        public double VerticalHeaderOffset
        {
            set
            {
                if (_panel != null)
                {
                    _panel.VerticalHeaderOffset = value;
                }
            }
        }

        internal Boolean IsPopupOpen
        {
            get { return _isPopupOpen; }
            set { _isPopupOpen = value; }
        }

        internal DockHost DockHost
        {
            get { return _dockHost; }

            private set { _dockHost = value; }
        }

        /// <summary>
        /// Returns zero after Disconnect, so layout and rendering see no children.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                if (VisualChildren != null)
                {
                    return VisualChildren.Count;
                }

                return 0;
            }
        }

        private IDockModel Model
        {
            get { return _model; }
            set { _model = value; }
        }

        private VisualCollection VisualChildren
        {
            get { return _visualChildren; }
            set { _visualChildren = value; }
        }

        /// <summary>
        /// Only one dimension is forwarded: the width when it is a number, otherwise the height.
        /// For example, (NaN, 400) forwards 400 and (250, 400) forwards 250.
        /// </summary>
        public void OnMaxSizeChanged(double maxWidth, double maxHeight)
        {
            if (_panel != null)
            {
                if (!double.IsNaN(maxWidth))
                {
                    _panel.OnMaxSizeChanged(maxWidth);
                }
                else
                {
                    _panel.OnMaxSizeChanged(maxHeight);
                }
            }
        }

        internal void OnFloatingPanelStyleChanged(Style style)
        {
            if (_panel != null)
            {
                _panel.Style = style;
            }
        }

        /// <summary>
        /// Expects to run once per instance, since it leaves _panel and VisualChildren null. The
        /// visuals are detached first. The focus handler is removed so the detached panel cannot
        /// trigger CloseAdorner. Clearing Content releases model.View from the panel.
        /// </summary>
        internal void Disconnect()
        {
            VisualChildren.Clear();

            if (_animationHost != null)
            {
                _animationHost.Disconnect();
                _animationHost = null;
            }

            _panel.LostKeyboardFocus -= HandleLostKeyboardFocus;
            _panel.DataContext = null;
            _panel.Content = null;
            _panel = null;

            if (Model != null)
            {
                // Marks the model's content as hidden once the panel no longer shows it.
                Model.IsContentVisible = false;
            }

            Model = null;
            VisualChildren = null;
        }

        /// <summary>
        /// Entering the adorner stops any pending close on the host.
        /// </summary>
        protected override void OnMouseEnter(MouseEventArgs args)
        {
            base.OnMouseEnter(args);
            args.Handled = true;

            if (DockHost != null)
            {
                DockHost.CancelClosing();
            }
        }

        /// <summary>
        /// Hides the view with the flag set to true. CloseAdorner passes false for the same call.
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs args)
        {
            base.OnMouseLeave(args);
            args.Handled = true;

            if (DockHost != null)
            {
                if (Model != null)
                {
                    if (CanClose)
                    {
                        DockHost.HideAutoHiddenView(Model, true);
                    }
                }
            }
        }

        /// <summary>
        /// Each child is measured with the full constraint, and the result is the largest width and
        /// height among them. There are no children after Disconnect, which gives 0x0. For example,
        /// a single child that desires 200x500 yields 200x500.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            base.MeasureOverride(constraint);

            Size size = new Size(width: 0d, height: 0d);

            if (VisualChildren != null)
            {
                foreach (Visual visual in VisualChildren)
                {
                    FrameworkElement child = visual as FrameworkElement;

                    if (child != null)
                    {
                        child.Measure(constraint);
                        Size desiredSize = child.DesiredSize;
                        size.Width = Math.Max(desiredSize.Width, size.Width);
                        size.Height = Math.Max(desiredSize.Height, size.Height);
                    }
                }
            }

            return size;
        }

        /// <summary>
        /// Places the panel against the adorned element on the side away from the host's edge.
        /// Height comes from the host for Left and Right, and width comes from the host for Top and
        /// Bottom. The dock side is read from DockHost here, while the constructor used the copy
        /// stored on the panel.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            base.ArrangeOverride(finalSize);

            foreach (Visual visual in VisualChildren)
            {
                FrameworkElement panel = visual as FrameworkElement;

                if (panel == null)
                {
                    continue;
                }

                double width = finalSize.Width;
                double height = finalSize.Height;
                double x = 0;
                double y = 0;

                Dock dock = DockHost.Dock;

                switch (dock)
                {
                    case Dock.Left:
                        // Starts just past the adorned element's right edge.
                        x = AdornedElement.RenderSize.Width;
                        height = DockHost.RenderSize.Height;
                        break;

                    case Dock.Top:
                        y = AdornedElement.RenderSize.Height;
                        width = DockHost.RenderSize.Width;
                        break;

                    case Dock.Right:
                        // Extends leftward by the full final width. For example, a width of 250
                        // gives x = -250.
                        x = width * -1;
                        height = DockHost.RenderSize.Height;
                        break;

                    case Dock.Bottom:
                        width = DockHost.RenderSize.Width;
                        // Extends upward by the full final height.
                        y = height * -1;
                        break;
                }

                panel.Arrange(new Rect(x, y, width, height));
            }

            return finalSize;
        }

        /// <summary>
        /// The index must lie in 0 to VisualChildrenCount - 1.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return VisualChildren[index];
        }

        /// <summary>
        /// Hands docking to the static DockHost handler together with this adorner's host.
        /// </summary>
        private static void HandleDocked(object sender, object args)
        {
            FloatingPanelAdorner floatingPanelAdorner = sender as FloatingPanelAdorner;

            if (floatingPanelAdorner != null)
            {
                DockHost.HandleDocked(floatingPanelAdorner.DockHost, (RoutedEventArgs)args);
            }
        }

        private static void HandlePopupOpened(object sender, object e)
        {
            FloatingPanelAdorner floatingPanelAdorner = sender as FloatingPanelAdorner;

            if (floatingPanelAdorner != null)
            {
                floatingPanelAdorner.IsPopupOpen = true;
            }
        }

        /// <summary>
        /// Once a popup closes, the panel may have lost focus to it. Unless the mouse is over the
        /// adorner, the lost-focus logic reruns with null args, which skips the focus-target checks
        /// and goes to CloseAdorner.
        /// </summary>
        private static void HandlePopupClosed(object sender, object e)
        {
            FloatingPanelAdorner floatingPanelAdorner = sender as FloatingPanelAdorner;

            if (floatingPanelAdorner != null)
            {
                floatingPanelAdorner.IsPopupOpen = false;

                if (!floatingPanelAdorner.IsMouseOver)
                {
                    floatingPanelAdorner.HandleLostKeyboardFocus(floatingPanelAdorner._panel, null);
                }
            }
        }

        private static void HandleFloated(object sender, object args)
        {
            FloatingPanelAdorner floatingPanelAdorner = sender as FloatingPanelAdorner;

            if (floatingPanelAdorner != null)
            {
                DockHost.HandleFloated(floatingPanelAdorner.DockHost, (FloatingEventArgs)args);
            }
        }

        #region Event Handling

        /// <summary>
        /// Keeps the panel open while a popup is open, or while focus or the mouse is still inside
        /// the adorner. Otherwise it follows where focus went and closes only if that is outside
        /// both this host and this adorner.
        /// </summary>
        private void HandleLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs args)
        {
            if (sender is FloatingPanel)
            {
                if (IsPopupOpen)
                {
                    return;
                }

                if (IsKeyboardFocusWithin || IsMouseOver)
                {
                    return;
                }

                if (args == null)
                {
                    CloseAdorner();
                    return;
                }

                // Handled is set before the target checks, whichever way they turn out.
                args.Handled = true;

                // Context menus and popups sit in their own visual trees, so the parent search
                // starts from the element they are placed on.
                FrameworkElement focusableElement = args.NewFocus as FrameworkElement;

                DockableViewContextMenu menu = focusableElement as DockableViewContextMenu;
                if ((menu != null) && (menu.PlacementTarget != null))
                {
                    focusableElement = menu.PlacementTarget as FrameworkElement;
                }

                DockableViewPopup popup = focusableElement as DockableViewPopup;
                if ((popup != null) && (popup.PlacementTarget != null))
                {
                    focusableElement = popup.PlacementTarget as FrameworkElement;
                }

                // Focus that moved to nothing, or to a non-FrameworkElement, leaves the panel
                // open.
                if (focusableElement == null)
                {
                    return;
                }

                // Focus that stayed within the same dock host keeps the panel open.
                DockHost dh = VisualTreeTools.FindParent<DockHost>(focusableElement); // try to find dock host

                if (dh == this.DockHost)
                {
                    return;
                }

                // Focus that stayed inside this adorner keeps the panel open.
                FloatingPanelAdorner fpa = VisualTreeTools.FindParent<FloatingPanelAdorner>(focusableElement); // try to find floatingPanelAdorner

                if (fpa == this)
                {
                    return;
                }

                // IF THE INTERNAL CHAIN COULD NOT FIND ANY VIEW WE OBVIOUSLY HAVE NO
                // KEYBOARD FOCUS INSIDE THE DOCKHOST AND IT'S SAFE TO REMOVE THE ADORNER
                CloseAdorner();
            }
        }

        /// <summary>
        /// Hides the view only when CanClose holds and the model is not docked. The call does
        /// nothing once Disconnect has cleared the model.
        /// </summary>
        private void CloseAdorner()
        {
            if ((DockHost != null) && (Model != null))
            {
                if (CanClose)
                {
                    if (!Model.IsDocked)
                    {
                        DockHost.HideAutoHiddenView(Model, false);
                    }
                }
            }
        }

        #endregion
    }
}
