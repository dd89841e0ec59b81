/*
 * Extends the virtualizing stack panel so its scroll offsets and viewport size are exposed as
 * rounded integer dependency properties that can be bound. It also marks each realized child with
 * an attached IsInView value. The two viewport override hooks copy the new rounded values into
 * these properties while _updating is set, then queue a visibility pass. OnPropertyChanged uses
 * that flag to tell internal writes from outside ones: outside writes to the size properties
 * throw, while outside writes to the offsets scroll the panel. Both paths raise the matching
 * change event.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VelnoLin.Presentation.Controls
{
    public class ObservableVirtualizingStackPanel : System.Windows.Controls.VirtualizingStackPanel
    {
        #region Fields
        public static readonly DependencyProperty ViewportHeightProperty;
        public static readonly DependencyProperty ViewportWidthProperty;
        public static readonly DependencyProperty VerticalOffsetProperty;
        public static readonly DependencyProperty HorizontalOffsetProperty;
        public static readonly DependencyProperty IsInViewProperty;

        /// <summary>
        /// True only while the viewport hooks write the properties, so OnPropertyChanged can treat
        /// the change as internal. It is reset in finally so an exception cannot leave it set.
        /// </summary>
        private bool _updating = false;
        /// <summary>
        /// Holds the pending visibility pass so a newer request can abort it; the pass clears it
        /// when it runs.
        /// </summary>
        private System.Windows.Threading.DispatcherOperation _updateIsInViewOperation = null;
        #endregion

        #region Methods
        protected override void OnViewportOffsetChanged(System.Windows.Vector oldViewportOffset, System.Windows.Vector newViewportOffset)
        {
            base.OnViewportOffsetChanged(oldViewportOffset, newViewportOffset);

            // Adds 0.5 before truncating to round to the nearest pixel, e.g. 120.6 becomes 121 and
            // 120.4 becomes 120.
            var horizontalOffset = (int)(newViewportOffset.X + 0.5);
            var verticalOffset = (int)(newViewportOffset.Y + 0.5);

            try
            {
                _updating = true;

                // Writes only on a real change, so no change notification or event fires when the
                // rounded value is the same.
                if (HorizontalOffset != horizontalOffset)
                    HorizontalOffset = horizontalOffset;

                if (VerticalOffset != verticalOffset)
                    VerticalOffset = verticalOffset;
            }
            finally
            {
                _updating = false;
            }

            // Runs after the flag is cleared; the pass itself is queued on the dispatcher rather
            // than done now.
            this.UpdateIsInView();
        }

        protected override void OnViewportSizeChanged(System.Windows.Size oldViewportSize, System.Windows.Size newViewportSize)
        {
            base.OnViewportSizeChanged(oldViewportSize, newViewportSize);

            var width = (int)(newViewportSize.Width + 0.5);
            var height = (int)(newViewportSize.Height + 0.5);

            try
            {
                _updating = true;

                // Size is written through SetValue because the CLR setters of the size properties
                // always throw.
                if (ViewportWidth != width)
                    this.SetValue(ViewportWidthProperty, width);

                if (ViewportHeight != height)
                    this.SetValue(ViewportHeightProperty, height);
            }
            finally
            {
                _updating = false;
            }

            this.UpdateIsInView();
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs eventArgs)
        {
            base.OnPropertyChanged(eventArgs);

            string propertyName = eventArgs.Property.Name;

            // We throw if someone tries to USE A BINDING to set these properties.

            if (propertyName == "ViewportWidth")
            {
                // A change with the flag clear came from outside, such as a binding pushing its
                // source value, and is rejected.
                if (!_updating)
                {
                    throw new NotSupportedException("The 'ViewportWidth' property is a read-only property. Applying changes via Binding is not supported.");
                }
                else
                {
                    // Raised once per changed dimension, so a resize that changes both width and
                    // height fires the event twice.
                    ViewportSizeChanged?.Invoke(this, EventArgs.Empty);
                }
            }
            else if (propertyName == "ViewportHeight")
            {
                if (!_updating)
                {
                    throw new NotSupportedException("The 'ViewportHeight' property is a read-only property. Applying changes via Binding is not supported.");
                }
                else
                {
                    ViewportSizeChanged?.Invoke(this, EventArgs.Empty);
                }
            }
            else if (propertyName == "VerticalOffset")
            {
                if (!_updating)
                {
                    if (eventArgs.OldValue != eventArgs.NewValue)
                    {
                        // An outside write, such as from a two-way binding, scrolls the panel to
                        // the new offset. The resulting viewport change then comes back through
                        // OnViewportOffsetChanged with the flag set.
                        this.SetVerticalOffset(this.VerticalOffset);
                    }
                }

                // Unlike the size event, this fires for internal and outside changes alike.
                ViewportOffsetChanged?.Invoke(this, EventArgs.Empty);
            }
            else if (propertyName == "HorizontalOffset")
            {
                if (!_updating)
                {
                    if (eventArgs.OldValue != eventArgs.NewValue)
                    {
                        this.SetHorizontalOffset(this.HorizontalOffset);
                    }
                }

                ViewportOffsetChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns false for an element that is not visible. Otherwise it maps the element's render
        /// bounds into the container's coordinates and reports whether they overlap the container's
        /// own render area, so a child only partly scrolled out still counts as in view.
        /// </summary>
        private bool IsUserVisible(FrameworkElement element, FrameworkElement container)
        {
            if (!element.IsVisible)
                return false;

            var bounds = element.TransformToAncestor(container).TransformBounds(new Rect(0.0, 0.0, element.RenderSize.Width, element.RenderSize.Height));
            var rect = new Rect(0.0, 0.0, container.RenderSize.Width, container.RenderSize.Height);
            return Rect.Intersect(rect, bounds) != Rect.Empty;
        }

        private void UpdateIsInView()
        {
            // Aborting the previous pending pass folds a burst of offset and size changes into a
            // single pass at Normal priority.
            _updateIsInViewOperation?.Abort();
            _updateIsInViewOperation = this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                // Only the panel's current visual children, the realized containers, are checked;
                // children that are not FrameworkElements are skipped.
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(this); i++)
                {
                    var frameworkElement = VisualTreeHelper.GetChild(this, i) as FrameworkElement;

                    if (frameworkElement == null)
                        continue;

                    SetIsInView(frameworkElement, this.IsUserVisible(frameworkElement, this));
                }

                _updateIsInViewOperation = null;
            }));
        }
        #endregion

        #region Events
        public event EventHandler ViewportOffsetChanged;

        public event EventHandler ViewportSizeChanged;
        #endregion

        #region Properties
        /// <summary>
        /// Gets the rounded height of the viewport. Setter is not supported.
        /// </summary>
        public int ViewportHeight
        {
            get
            {
                // Holds the rounded value written by OnViewportSizeChanged; it stays zero until
                // the first size change.
                return (int)GetValue(ViewportHeightProperty);
            }
            set
            {
                throw new NotSupportedException("The 'ViewportHeight' property is a read-only property. Setter is not supported.");
            }
        }

        /// <summary>
        /// Gets the rounded width of the viewport. Setter is not supported.
        /// </summary>
        public int ViewportWidth
        {
            get
            {
                return (int)GetValue(ViewportWidthProperty);
            }
            set
            {
                throw new NotSupportedException("The 'ViewportWidth' property is a read-only property. Setter is not supported.");
            }
        }

        /// <summary>
        /// Gets or sets the rounded vertical offset of the viewport.
        /// </summary>
        public int VerticalOffset
        {
            get
            {
                return (int)GetValue(VerticalOffsetProperty);
            }
            set
            {
                SetValue(VerticalOffsetProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the rounded horizontal offset of the viewport.
        /// </summary>
        public int HorizontalOffset
        {
            get
            {
                return (int)GetValue(HorizontalOffsetProperty);
            }
            set
            {
                SetValue(HorizontalOffsetProperty, value);
            }
        }

        /// <summary>
        /// Reads the attached flag written by the visibility pass; an element the pass has not
        /// reached reads false.
        /// </summary>
        public static bool GetIsInView(DependencyObject obj)
        {
            return (bool)obj.GetValue(ObservableVirtualizingStackPanel.IsInViewProperty);
        }

        /// <summary>
        /// Takes object and casts it, so an argument that is not a DependencyObject throws
        /// InvalidCastException.
        /// </summary>
        private static void SetIsInView(object obj, bool value)
        {
            ((DependencyObject)obj).SetValue(ObservableVirtualizingStackPanel.IsInViewProperty, value);
        }
        #endregion

        #region Constructors
        public ObservableVirtualizingStackPanel()
        {
        }

        static ObservableVirtualizingStackPanel()
        {
            // All four are int properties that default to zero and bind two-way by default, so a
            // plain binding carries the panel's values back to its source.
            ObservableVirtualizingStackPanel.ViewportHeightProperty = DependencyProperty.Register("ViewportHeight", typeof(int), typeof(ObservableVirtualizingStackPanel), new FrameworkPropertyMetadata((int)0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
            ObservableVirtualizingStackPanel.ViewportWidthProperty = DependencyProperty.Register("ViewportWidth", typeof(int), typeof(ObservableVirtualizingStackPanel), new FrameworkPropertyMetadata((int)0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
            ObservableVirtualizingStackPanel.VerticalOffsetProperty = DependencyProperty.Register("VerticalOffset", typeof(int), typeof(ObservableVirtualizingStackPanel), new FrameworkPropertyMetadata((int)0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
            ObservableVirtualizingStackPanel.HorizontalOffsetProperty = DependencyProperty.Register("HorizontalOffset", typeof(int), typeof(ObservableVirtualizingStackPanel), new FrameworkPropertyMetadata((int)0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

            ObservableVirtualizingStackPanel.IsInViewProperty =
                DependencyProperty.RegisterAttached("IsInView", typeof(bool), typeof(Visual), new PropertyMetadata(false));
        }
        #endregion
    }
}
