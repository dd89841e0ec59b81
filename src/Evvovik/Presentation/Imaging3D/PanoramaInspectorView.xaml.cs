using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Cursors;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Tools.Extensions;
using Evvovik.Presentation.Imaging3D.Contracts;

namespace Evvovik.Presentation.Imaging3D
{
    /// <summary>
    /// Interactive code for the panorama inspector pane.
    /// </summary>
    public partial class PanoramaInspectorView : IView<IPanoramaInspectorViewModel>
    {
        /// <summary>
        /// Margin kept inside the slice bounds, so a dragged depth never reaches the exact edge of
        /// the thickness.
        /// </summary>
        private const double EPSILON = 0.01;

        private IPanoramaInspectorViewModel _viewModel;

        private Point _lastMousePosition;

        private DragState _dragged;

        /// <summary>
        /// Initializes a new instance of the <see cref="PanoramaInspectorView" /> class.
        /// </summary>
        public PanoramaInspectorView()
        {
            InitializeComponent();
            Loaded += PanoramaInspectorViewLoaded;
        }

        /// <summary>
        /// Gets/sets the view model.
        /// </summary>
        public IPanoramaInspectorViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }

            set
            {
                if (_viewModel == value)
                {
                    return;
                }

                // Unhooks the old view model before switching so its property changes no longer
                // update this view; zoom is applied at once for the new one.
                DettachEvents(_viewModel);

                _viewModel = value;

                SetZoom();

                AttachEvents(_viewModel);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Dragging only counts while this view holds the capture taken in one of the
            // mouse-down handlers.
            if (!IsMouseCaptured)
            {
                return;
            }

            var position = e.GetPosition(Main);

            if (!position.Equals(_lastMousePosition))
            {
                var delta = position - _lastMousePosition;
                switch (_dragged)
                {
                    case DragState.WINDOW:
                        // Window drag moves the focus point by the raw mouse delta in canvas
                        // units.
                        var newFocus = ViewModel.FocusPointInCanvas + delta;
                        if (!newFocus.Equals(ViewModel.FocusPointInCanvas))
                        {
                            PanoramaInspectorFullView.SetFocusPointInCanvas(newFocus);
                        }

                        Mouse.SetCursor(Cursors.ScrollAll);

                        break;
                    case DragState.VIEWPORT:
                        // Depth drag is scaled by one tenth and inverted: moving the mouse up 20
                        // pixels raises Y by 2. With thickness 4, Y is clamped to the range -1.99
                        // to 1.99.
                        var scaledDeltaY = ViewModel.FocusPoint.RoiPosition.Y - delta.Y / 10.0d;
                        var newPositionY = new Point3D()
                        {
                            X = ViewModel.FocusPoint.RoiPosition.X,
                            Y = Math.Max(-ViewModel.BoundingThickness / 2 + EPSILON, Math.Min(scaledDeltaY, ViewModel.BoundingThickness / 2 - EPSILON)),
                            Z = ViewModel.FocusPoint.RoiPosition.Z
                        };

                        PanoramaInspectorFullView.SetSplineRoiPosition(newPositionY);

                        Mouse.SetCursor(CustomCursors.ZPlane);

                        break;
                }

                // Updated only after a real move, so deltas add up exactly to the total mouse
                // travel.
                _lastMousePosition = position;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs args)
        {
            base.OnMouseLeftButtonUp(args);
            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();

                _dragged = DragState.NONE;
            }
        }

        private void AttachEvents(IPanoramaInspectorViewModel panoramaInspectorViewModel)
        {
            panoramaInspectorViewModel.InvokeIfTypeIs<ViewModelBase>(i => i.PropertyChanged += OnViewModelPropertyChanged);
        }

        private void DettachEvents(IPanoramaInspectorViewModel panoramaInspectorViewModel)
        {
            panoramaInspectorViewModel.InvokeIfTypeIs<ViewModelBase>(i => i.PropertyChanged -= OnViewModelPropertyChanged);
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("FocusPointInCanvas"))
            {
                UpdateOpacityMask();
            }

            if (e.PropertyName.Equals("Zoom"))
            {
                SetZoom();
            }
        }

        private void SetZoom()
        {
            if (ViewModel == null)
            {
                return;
            }

            // Inspector width grows linearly with zoom, for example zoom 1.5 gives 300.
            InspectorWindow.Width = 200 * ViewModel.Zoom;
        }

        private void UpdateOpacityMask()
        {
            // in this case UpdateLayout is needed to update the dependency properties, else we get NaN's
            UpdateLayout();

            // we need to set an opacity mask to the full view
            var mask = new DrawingBrush();

            // the 0 origin of the projection is in the centre of inspector and not the top left - so offset it
            var topLeftOfVisualFrame = ViewModel.FocusPointInCanvas - new Vector(InspectorWindow.ActualWidth / 2, (InspectorWindow.ActualHeight - Titlebar.ActualHeight) / 2);

            // the opacity masking, needs to be done as geometries - not elements, as the full size view, does not support
            // another 3D element within the view
            var group = new GeometryGroup();

            // compute the sizing
            group.Children.Add(new RectangleGeometry(new Rect(new Point(0, 0), PanoramaInspectorFullView.RenderSize)));
            // Frame height excludes the title bar because only the visual frame below it should be
            // cut out.
            var frameWidth = InspectorWindow.ActualWidth;
            var frameHeight = InspectorWindow.ActualHeight - Titlebar.ActualHeight;

            // make sure the top left lies on the full view canvas
            topLeftOfVisualFrame.X = Math.Min(topLeftOfVisualFrame.X, PanoramaInspectorFullView.RenderSize.Width);
            topLeftOfVisualFrame.Y = Math.Min(topLeftOfVisualFrame.Y, PanoramaInspectorFullView.RenderSize.Height);

            // compute the bottom right of the frame
            var distRight = PanoramaInspectorFullView.RenderSize.Width - topLeftOfVisualFrame.X;
            var distBottom = PanoramaInspectorFullView.RenderSize.Height - topLeftOfVisualFrame.Y;

            // cut the visible size if the visual frame is out of bounds on either left, top, right bottom
            frameWidth = topLeftOfVisualFrame.X < 0 ? Math.Max(frameWidth + topLeftOfVisualFrame.X, 0) : Math.Min(frameWidth, distRight);
            frameHeight = topLeftOfVisualFrame.Y < 0 ? Math.Max(frameHeight + topLeftOfVisualFrame.Y, 0) : Math.Min(frameHeight, distBottom);

            topLeftOfVisualFrame.X = Math.Max(0, topLeftOfVisualFrame.X);
            topLeftOfVisualFrame.Y = Math.Max(0, topLeftOfVisualFrame.Y);

            // create the geometry for the opacity mask
            group.Children.Add(new RectangleGeometry(new Rect(topLeftOfVisualFrame, new Size(frameWidth, frameHeight))));
            group.Children.Add(new RectangleGeometry(new Rect(new Point(0, 0), PanoramaInspectorFullView.RenderSize)));

            // add geometry to brush and hyde area
            mask.Drawing = new GeometryDrawing(Brushes.White, null, group);
            PanoramaInspectorFullView.OpacityMask = mask;
        }

        private void PanoramaInspectorViewLoaded(object sender, RoutedEventArgs args)
        {
            // The view model comes from DataContext only once, on Loaded; later DataContext
            // changes are not picked up here.
            ViewModel = (IPanoramaInspectorViewModel)DataContext;

            // The mask depends on actual sizes, so it is rebuilt whenever this view is resized.
            SizeChanged += (s, e) => UpdateOpacityMask();

            // we need to update the Opacity mask
            UpdateOpacityMask();
        }

        private void ViewportMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CaptureMouse();

            _lastMousePosition = e.GetPosition(Main);

            // Marked handled so the press does not bubble up to the window handler, which would
            // switch the drag to a window move.
            e.Handled = true;

            _dragged = DragState.VIEWPORT;
        }

        private void WindowMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CaptureMouse();

            _lastMousePosition = e.GetPosition(Main);

            e.Handled = true;

            _dragged = DragState.WINDOW;
        }

        private void InspectorVisualFrame_OnGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // Shows a cross instead of the default drag-and-drop cursors over the visual frame.
            e.UseDefaultCursors = false;
            e.Handled = true;

            Mouse.SetCursor(Cursors.Cross);
        }

        /// <summary>
        /// Different drag states.
        /// </summary>
        private enum DragState
        {
            /// <summary>
            /// The none.
            /// </summary>
            NONE,

            /// <summary>
            /// The window.
            /// </summary>
            WINDOW,

            /// <summary>
            /// The viewport.
            /// </summary>
            VIEWPORT
        }
    }
}
