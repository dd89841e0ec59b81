/*
 * Draws an editable transfer-function curve. Each item of this Selector gets a draggable
 * container, placed with Canvas.Left/Top from relative horizontal and vertical positions in 0..1.
 * Each container adds one vertex to a polygon from the template and one stop to that polygon's
 * left-to-right gradient fill. Position and colour live in three attached properties, whose change
 * callbacks find the enclosing control up the visual tree, move the container, re-insert its
 * vertex in X order and update its stop. Dragging writes new relative values back into those
 * attached properties, so mouse drags and outside writes take the same path. OnApplyTemplate has
 * to run before any container is positioned or the control is resized, because the polygon comes
 * from the template.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using VelnoLin.Infrastructure.Core.Weak;
using VelnoLin.Tools.Extensions;

namespace Evvovik.Presentation.Transferfunction
{
    public class TransferFunctionControl : Selector
    {
        #region Dependency properties

        /// <summary>
        /// Relative X of a control point: 0 puts the container at the left edge and 1 at the right.
        /// It is registered as attached so it can be set on the container or on an element directly
        /// inside it.
        /// </summary>
        public static readonly DependencyProperty HorisontalRelativePositionProperty;
        /// <summary>
        /// Relative Y, inverted against screen coordinates: 1 puts the container at the top and 0
        /// at the bottom.
        /// </summary>
        public static readonly DependencyProperty VerticalRelativePositionProperty;
        /// <summary>
        /// Colour of a control point, copied into the container and into its gradient stop.
        /// </summary>
        public static readonly DependencyProperty ControlPointColorProperty;

        #endregion Dependency properties

        #region Fields

        private readonly List<TransferFunctionEditor.TransferFunctionItemContainer> _containers = new List<TransferFunctionEditor.TransferFunctionItemContainer>();
        /// <summary>
        /// Current polygon vertex of each container, kept so RenderFunctionLine and
        /// ClearContainerForItemOverride can remove it by value. The entry starts as (0,0), which
        /// is not in the polygon until the first RenderFunctionLine call.
        /// </summary>
        private readonly Dictionary<object, Point> _containerPointDict = new Dictionary<object, Point>();
        /// <summary>
        /// One stop per container in _polygonBrush; its offset follows the container's horizontal
        /// relative position.
        /// </summary>
        private readonly Dictionary<object, GradientStop> _containerGradientStopDict = new Dictionary<object, GradientStop>();
        /// <summary>
        /// For each container, the first object whose attached position reached it, which is the
        /// container itself or a child of it. MoveSegment writes dragged positions back to that
        /// object and skips it once IsAlive is false.
        /// </summary>
        private readonly Dictionary<TransferFunctionEditor.TransferFunctionItemContainer, FenterixWeakReference<DependencyObject>> _containerMapping = new Dictionary<TransferFunctionEditor.TransferFunctionItemContainer, FenterixWeakReference<DependencyObject>>();
        private readonly LinearGradientBrush _polygonBrush;
        /// <summary>
        /// A single flag for all containers, set on left button down and cleared on button up; the
        /// mouse capture makes the pressed container the one that receives the moves.
        /// </summary>
        private bool _dragSegment;
        private Polygon _transferPolygon;
        /// <summary>
        /// Bottom-left corner that closes the polygon along the bottom edge; it is kept so the next
        /// resize can remove it by value.
        /// </summary>
        private Point _leftPoint;
        private Point _rightPoint;
        /// <summary>
        /// True once the corners are in the polygon, so each later resize removes the old corners
        /// before adding new ones.
        /// </summary>
        private bool _transferPolygonInitialized;

        #endregion Fields

        #region Constructors

        static TransferFunctionControl()
        {
            HorisontalRelativePositionProperty = DependencyProperty.RegisterAttached(
                "HorisontalRelativePosition",
                typeof(double),
                typeof(TransferFunctionControl),
                new PropertyMetadata(0.51, HorisontalRelativePositionPropertyChangedCallback));
            VerticalRelativePositionProperty = DependencyProperty.RegisterAttached(
                "VerticalRelativePosition",
                typeof(double),
                typeof(TransferFunctionControl),
                new PropertyMetadata(0.51, VerticalRelativePositionChangedCallback));
            ControlPointColorProperty = DependencyProperty.RegisterAttached(
                "ControlPointColor",
                typeof(Color),
                typeof(TransferFunctionControl),
                new PropertyMetadata(Colors.Azure, ControlPointColorChangedCallback));

            // Makes the control use the style keyed by its own type instead of the Selector style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TransferFunctionControl), new FrameworkPropertyMetadata(typeof(TransferFunctionControl)));
        }

        public TransferFunctionControl()
        {
            // The gradient runs across the polygon's bounds at mid-height, so a stop's offset
            // lines up with a point's horizontal relative position.
            _polygonBrush = new LinearGradientBrush
            {
                StartPoint = new Point(0, 0.5),
                EndPoint = new Point(1, 0.5),
            };
        }

        #endregion Constructors

        #region Public methods

        public static void SetVerticalRelativePosition(UIElement element, double value)
        {
            element.SetValue(VerticalRelativePositionProperty, value);
        }

        public static double GetVerticalRelativePosition(UIElement element)
        {
            return (double)element.GetValue(VerticalRelativePositionProperty);
        }

        public static double GetHorisontalRelativePosition(UIElement element)
        {
            return (double)element.GetValue(HorisontalRelativePositionProperty);
        }

        public static void SetHorisontalRelativePosition(UIElement element, double value)
        {
            element.SetValue(HorisontalRelativePositionProperty, value);
        }

        public static void SetControlPointColor(UIElement element, Color value)
        {
            element.SetValue(ControlPointColorProperty, value);
        }

        public static Color GetControlPointColor(UIElement element)
        {
            return (Color)element.GetValue(ControlPointColorProperty);
        }

        #endregion Public methods

        #region Protected methods

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Takes the polygon from the template part PART_TransferPolygon and fills it with the
            // shared brush whose stops belong to the containers.
            _transferPolygon = GetTemplateChild("PART_TransferPolygon") as Polygon;
            _transferPolygon.Fill = _polygonBrush;
        }

        /// <summary>
        /// Each new container gets a placeholder vertex entry, an Azure stop at offset 0 added to
        /// the brush, and the three drag handlers.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            var container = new TransferFunctionEditor.TransferFunctionItemContainer();
            _containers.Add(container);
            _containerPointDict.Add(container, new Point());
            var newGridientStop = new GradientStop(Colors.Azure, 0);
            _polygonBrush.GradientStops.Add(newGridientStop);
            _containerGradientStopDict.Add(container, newGridientStop);
            container.MouseLeftButtonDown += OnRectangleLeftButtonDown;
            container.PreviewMouseMove += ContainerMouseMove;
            container.PreviewMouseUp += ContainerPreviewMouseUp;
            return container;
        }

        /// <summary>
        /// Re-applies every item's stored relative position against the new size, which moves each
        /// vertex. It then rebuilds the two bottom corners.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            foreach (var item in Items)
            {
                var container = ItemContainerGenerator.ContainerFromItem(item) as TransferFunctionEditor.TransferFunctionItemContainer;
                SetHorizontalItemPosition(container, container.HorizontalRelativePosition);
                SetVerticalItemPosition(container, container.VerticalRelativePosition);
            }

            // The old bottom corners are removed before fresh ones are added so the corners do not
            // pile up on each resize. They are removed by value, as a control point placed above
            // may now lie past the old right corner.
            if (_transferPolygonInitialized)
            {
                _transferPolygon.Points.Remove(_leftPoint);
                _transferPolygon.Points.Remove(_rightPoint);
            }
            // Corners are inset by half the stroke. For example, stroke 2 on a 300×200 polygon
            // gives (1, 199) and (299, 199).
            _leftPoint = new Point(_transferPolygon.StrokeThickness / 2, _transferPolygon.ActualHeight - _transferPolygon.StrokeThickness / 2);
            _rightPoint = new Point(_transferPolygon.ActualWidth - _transferPolygon.StrokeThickness / 2, _transferPolygon.ActualHeight - _transferPolygon.StrokeThickness / 2);
            // The left corner goes first and the right corner last, so the control points, kept in
            // X order, lie between them.
            _transferPolygon.Points.Insert(0, _leftPoint);
            _transferPolygon.Points.Add(_rightPoint);
            _transferPolygonInitialized = true;
        }

        /// <summary>
        /// Undoes the bookkeeping of GetContainerForItemOverride: the vertex, the point entry and
        /// the gradient stop are removed before the base class clears the container.
        /// </summary>
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            var container = element as TransferFunctionEditor.TransferFunctionItemContainer;
            if (container != null)
            {
                _containers.Remove(container);
                _transferPolygon.Points.Remove(_containerPointDict[container]);
                _containerPointDict.Remove(container);
                _polygonBrush.GradientStops.Remove(_containerGradientStopDict[container]);
                _containerGradientStopDict.Remove(container);
            }
            base.ClearContainerForItemOverride(element, item);
        }

        #endregion Protected methods

        #region Private methods

        /// <summary>
        /// Runs for whichever element the property was set on; if that element is not inside a
        /// TransferFunctionControl, the change is not applied to any container.
        /// </summary>
        private static void HorisontalRelativePositionPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var transferFunctionControl = GetParentOfType<TransferFunctionControl>(dependencyObject);
            if (transferFunctionControl != null)
            {
                transferFunctionControl.SetHorizontalItemPosition(dependencyObject, (double)dependencyPropertyChangedEventArgs.NewValue);
            }
        }

        private static void VerticalRelativePositionChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var transferFunctionControl = GetParentOfType<TransferFunctionControl>(dependencyObject);
            if (transferFunctionControl != null)
            {
                transferFunctionControl.SetVerticalItemPosition(dependencyObject, (double)dependencyPropertyChangedEventArgs.NewValue);
            }
        }

        private static void ControlPointColorChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var transferFunctionControl = GetParentOfType<TransferFunctionControl>(dependencyObject);
            if (transferFunctionControl != null)
            {
                transferFunctionControl.SetControlPointColor(dependencyObject, (Color)dependencyPropertyChangedEventArgs.NewValue);
            }
        }

        /// <summary>
        /// Starts at depObj itself and walks up the visual tree. It returns the first element whose
        /// runtime type is exactly T, so a subclass of T does not match. It returns null when it
        /// reaches the root without a match.
        /// </summary>
        private static T GetParentOfType<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj == null)
            {
                return default(T);
            }

            for (Type type = depObj.GetType(); type != typeof(T); type = depObj.GetType())
            {
                depObj = VisualTreeHelper.GetParent(depObj);
                if (depObj == null)
                {
                    return default(T);
                }
            }

            return depObj as T;
        }

        /// <summary>
        /// Ends a drag by clearing the shared flag and releasing the capture taken in
        /// OnRectangleLeftButtonDown.
        /// </summary>
        private void ContainerPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            var sticker = sender as TransferFunctionEditor.TransferFunctionItemContainer;
            if (sticker == null) return;

            _dragSegment = false;
            sticker.ReleaseMouseCapture();
        }

        /// <summary>
        /// While dragging, shifts the cursor by half the container size so the cursor sits at the
        /// container's centre, then clamps so the whole container stays inside the control. For
        /// example, with width 300, container 20 and cursor X 295, x is 285, clamped to 280, which
        /// MoveSegment turns into relative 1.
        /// </summary>
        private void ContainerMouseMove(object sender, MouseEventArgs e)
        {
            if (_dragSegment == false) return;

            var sticker = sender as TransferFunctionEditor.TransferFunctionItemContainer;
            if (sticker == null) return;

            var position = e.GetPosition(this);
            var y = position.Y - sticker.ActualHeight / 2;
            y = Math.Min(y, ActualHeight - sticker.ActualHeight);
            y = Math.Max(y, 0);
            var x = position.X - sticker.ActualWidth / 2;
            x = Math.Min(x, ActualWidth - sticker.ActualWidth);
            x = Math.Max(x, 0);

            MoveSegment(sticker, x, y);
        }

        #region Events

        /// <summary>
        /// Starts a drag and captures the mouse so moves keep arriving at this container after the
        /// cursor leaves it.
        /// </summary>
        private void OnRectangleLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var sticker = sender as TransferFunctionEditor.TransferFunctionItemContainer;
            if (sticker == null) return;

            _dragSegment = true;
            sticker.CaptureMouse();
        }

        #endregion Events

        /// <summary>
        /// Turns a top-left offset back into relative values by dividing it by the free travel,
        /// which is the control size minus the container size. It writes them to the mapped object,
        /// and the property callbacks then do the actual move. The vertical value is stored as 1
        /// minus the fraction, so y 0 becomes 1. Nothing happens before the container has a
        /// mapping.
        /// </summary>
        private void MoveSegment(TransferFunctionEditor.TransferFunctionItemContainer container, double horizontalPosition, double verticalPosition)
        {
            if (_containerMapping.ContainsKey(container) && _containerMapping[container].IsAlive)
            {
                var relVertScale = ActualWidth.AlmostEqual(0) ? 0 : horizontalPosition / (ActualWidth - container.ActualWidth);
                var relHorizScale = ActualHeight.AlmostEqual(0) ? 0 : verticalPosition / (ActualHeight - container.ActualHeight);

                _containerMapping[container].Target.SetValue(HorisontalRelativePositionProperty, relVertScale);
                _containerMapping[container].Target.SetValue(VerticalRelativePositionProperty, 1 - relHorizScale);
            }
        }

        #region Dependency Property changed stuff

        /// <summary>
        /// Accepts either the container or its direct visual child, and acts only when the
        /// generator knows the container as its own. The value is stored on the container even when
        /// either size is zero; layout then waits for OnRenderSizeChanged to apply it. For example,
        /// width 300, container 20 and value 0.5 give left 140 and vertex X 150.
        /// </summary>
        private void SetHorizontalItemPosition(DependencyObject dependencyObject, double value)
        {
            var container = dependencyObject as TransferFunctionEditor.TransferFunctionItemContainer ?? VisualTreeHelper.GetParent(dependencyObject) as TransferFunctionEditor.TransferFunctionItemContainer;

            if (ItemContainerGenerator.IndexFromContainer(container) > -1)
            {
                TryAddMapping(container, dependencyObject);
                container.HorizontalRelativePosition = value;
                if (ActualWidth.AlmostEqual(0) || container.ActualWidth.AlmostEqual(0))
                    return;

                double top = Canvas.GetTop(container);
                var horisontalOffset = value * (ActualWidth - container.ActualWidth);

                Canvas.SetLeft(container, horisontalOffset);

                RenderFunctionLine(container, new Point(horisontalOffset + container.ActualWidth / 2, top + container.ActualHeight / 2));
            }
        }

        /// <summary>
        /// Works like the horizontal case with the axis inverted. For example, height 200,
        /// container 20 and value 0.25 give top 0.75 × 180 = 135 and vertex Y 145. The vertex is
        /// centred on the container but never closer to the edge than half the stroke.
        /// </summary>
        private void SetVerticalItemPosition(DependencyObject dependencyObject, double value)
        {
            var container = dependencyObject as TransferFunctionEditor.TransferFunctionItemContainer ?? VisualTreeHelper.GetParent(dependencyObject) as TransferFunctionEditor.TransferFunctionItemContainer;

            if (ItemContainerGenerator.IndexFromContainer(container) > -1)
            {
                TryAddMapping(container, dependencyObject);
                container.VerticalRelativePosition = value;
                if (ActualHeight.AlmostEqual(0) || container.ActualHeight.AlmostEqual(0))
                    return;

                var left = Canvas.GetLeft(container);
                var verticalOffset = (1 - value) * (ActualHeight - container.ActualHeight);

                Canvas.SetTop(container, verticalOffset);

                var xMiddle = Math.Max(container.ActualWidth / 2, _transferPolygon.StrokeThickness / 2);
                var yMiddle = Math.Max(container.ActualHeight / 2, _transferPolygon.StrokeThickness / 2);

                RenderFunctionLine(container, new Point(left + xMiddle, verticalOffset + yMiddle));
            }
        }

        /// <summary>
        /// The colour goes to the container and its gradient stop only; the vertex is unchanged and
        /// no mapping is recorded.
        /// </summary>
        private void SetControlPointColor(DependencyObject dependencyObject, Color value)
        {
            var container = dependencyObject as TransferFunctionEditor.TransferFunctionItemContainer ?? VisualTreeHelper.GetParent(dependencyObject) as TransferFunctionEditor.TransferFunctionItemContainer;

            if (ItemContainerGenerator.IndexFromContainer(container) > -1)
            {
                container.Color = value;
                CalculateGradient(container, value);
            }
        }

        private void CalculateGradient(DependencyObject container, Color color)
        {
            _containerGradientStopDict[container].Color = color;
        }

        /// <summary>
        /// Moves the container's stop to its horizontal relative position and replaces its vertex.
        /// The old point is removed by value, which removes the first equal point. The new point
        /// goes before the first point whose X is not smaller, or at the end. For example, points
        /// at X 1, 150 and 299 plus a new X of 100 give 1, 100, 150, 299.
        /// </summary>
        private void RenderFunctionLine(TransferFunctionEditor.TransferFunctionItemContainer container, Point value)
        {
            _containerGradientStopDict[container].Offset = container.HorizontalRelativePosition;
            _transferPolygon.Points.Remove(_containerPointDict[container]);
            _containerPointDict[container] = value;

            // Have a sorted list of Points rendered within the transfer polygon.
            int i = 0;
            foreach (Point point in _transferPolygon.Points)
            {
                if (point.X >= value.X)
                {
                    _transferPolygon.Points.Insert(i, value);
                    return;
                }
                i++;
            }
            _transferPolygon.Points.Insert(i, value);
        }

        #endregion Dependency Property changed stuff

        /// <summary>
        /// Keeps the first object seen for a container; later calls with another object do not
        /// replace it.
        /// </summary>
        private void TryAddMapping(TransferFunctionEditor.TransferFunctionItemContainer contentPresenter, DependencyObject obj)
        {
            if (!_containerMapping.ContainsKey(contentPresenter))
            {
                _containerMapping.Add(contentPresenter, new FenterixWeakReference<DependencyObject>(obj));
            }
        }

        #endregion Private methods
    }
}
