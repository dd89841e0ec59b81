using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.EventArguments;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineView;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    /// <summary>
    /// One timeline item in a coverflow: a quad with the item's brush, and its mirror image that the
    /// coverflow's mirror control shows. Both share the scale, rotation and translation that the
    /// coverflow animates. Mouse input and the item's own enter, leave, flow and selection events
    /// become the events the coverflow listens to.
    /// </summary>
    public class ImagePresenterControl : ImagePresenterControlBase, IDisposable
    {
        private static readonly Point3DCollection QuadPositions = new Point3DCollection { new Point3D(-1, 0, 0), new Point3D(1, 0, 0), new Point3D(1, 2, 0), new Point3D(-1, 2, 0) };
        private static readonly PointCollection QuadTextureCoordinates = new PointCollection { new Point(0, 1), new Point(1, 1), new Point(1, 0), new Point(0, 0) };
        private static readonly Int32Collection QuadTriangleIndices = new Int32Collection { 0, 1, 2, 0, 2, 3 };

        private readonly TimelineItemViewModelBase _item;
        private readonly DiffuseMaterial _material = new DiffuseMaterial();
        private bool _isOnRightHalf;

        public event EventHandler<ImageItemInteractionEventArgs> ImageItemClickedEvent = (sender, e) => { };
        public event EventHandler<ImageItemInteractionEventArgs> ImageMouseDownEvent = (sender, e) => { };
        public event EventHandler<ImageItemInteractionEventArgs> DoImagePreviewEvent = (sender, e) => { };
        public event EventHandler<ImageItemInteractionEventArgs> UndoImagePreviewEvent = (sender, e) => { };
        public event EventHandler<ImageItemHoverEventArgs> ShowMediaSummaryEvent = (sender, e) => { };
        public event Action HideMediaSummaryEvent = () => { };
        public event EventHandler<FenterixItemSelectionChangedArgs<ITimelineItemViewModelBase>> FixMediaSummaryEvent = (sender, e) => { };
        public event EventHandler FlowStackIfNeededEvent = (sender, e) => { };
        public event EventHandler HalfChangedEvent = (sender, e) => { };

        public ImagePresenterControl(ITimelineItemViewModelBase data)
        {
            Data = data;
            _item = data as TimelineItemViewModelBase;
            MirrorControl = new ImagePresenterMirrorControl();
            MirrorControl.MirrorGeometry.Positions = QuadPositions;
            MirrorControl.MirrorGeometry.TextureCoordinates = QuadTextureCoordinates;
            MirrorControl.MirrorGeometry.TriangleIndices = QuadTriangleIndices;
            MirrorControl.RotateTransformation.Rotation = new AxisAngleRotation3D(new Vector3D(0, 1, 0), 0);

            var transform = new Transform3DGroup();
            transform.Children.Add(ScaleTransformation);
            transform.Children.Add(RotateTransformation);
            transform.Children.Add(TranslateTransformation);
            Model = new GeometryModel3D(new MeshGeometry3D { Positions = QuadPositions, TextureCoordinates = QuadTextureCoordinates, TriangleIndices = QuadTriangleIndices }, _material) { Transform = transform };

            TranslateTransformation.Changed += OnTranslateTransformationChanged;
            if (_item != null)
            {
                _item.PropertyChanged += OnItemPropertyChanged;
                _item.BrushesUpdated += OnItemBrushesUpdated;
                _item.UpdateBrushOpacity += UpdateBrushes;
                _item.ItemSelectedEvent += OnItemSelected;
                _item.MouseEnterBehaviourEvent += OnItemMouseEnterBehaviour;
                _item.MouseLeaveBehaviourEvent += OnItemMouseLeaveBehaviour;
                _item.FlowStackIfNeededEvent += OnItemFlowStackIfNeeded;
            }

            UpdateBrushes();
        }

        public ITimelineItemViewModelBase Data { get; }

        public bool IsSelected => Data.IsSelected;

        /// <summary>
        /// The right stack lies at negative X, so an item is on the right half while its offset is
        /// below zero; a change raises HalfChangedEvent.
        /// </summary>
        public bool IsOnRightHalf => _isOnRightHalf;

        public ImagePresenterMirrorControl MirrorControl { get; }

        public ScaleTransform3D ScaleTransformation => MirrorControl.ScaleTransformation;

        public RotateTransform3D RotateTransformation => MirrorControl.RotateTransformation;

        public TranslateTransform3D TranslateTransformation => MirrorControl.TranslateTransformation;

        /// <summary>
        /// Where the last left button press on this item was, relative to the main window.
        /// </summary>
        public Point MousePositionWhenClicked { get; private set; }

        public void Dispose()
        {
            TranslateTransformation.Changed -= OnTranslateTransformationChanged;
            if (_item != null)
            {
                _item.PropertyChanged -= OnItemPropertyChanged;
                _item.BrushesUpdated -= OnItemBrushesUpdated;
                _item.UpdateBrushOpacity -= UpdateBrushes;
                _item.ItemSelectedEvent -= OnItemSelected;
                _item.MouseEnterBehaviourEvent -= OnItemMouseEnterBehaviour;
                _item.MouseLeaveBehaviourEvent -= OnItemMouseLeaveBehaviour;
                _item.FlowStackIfNeededEvent -= OnItemFlowStackIfNeeded;
            }
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            if (_item != null)
                _item.DoMouseEnterBehaviour();
            else
                OnItemMouseEnterBehaviour();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            if (_item != null)
                _item.DoMouseLeaveBehaviour();
            else
                OnItemMouseLeaveBehaviour();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            MousePositionWhenClicked = e.GetPosition(Application.Current.MainWindow);
            ImageMouseDownEvent(this, CreateInteractionArgs());
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            ImageItemClickedEvent(this, CreateInteractionArgs());
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);
            _item?.HandleRightClick();
        }

        private ImageItemInteractionEventArgs CreateInteractionArgs()
        {
            var modifiers = KeyModifiers.None;
            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
                modifiers |= KeyModifiers.Ctrl;
            if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
                modifiers |= KeyModifiers.Shift;
            return new ImageItemInteractionEventArgs(this, Data, modifiers);
        }

        private void OnItemMouseEnterBehaviour()
        {
            if (_item != null)
                _item.IsPreviewed = true;
            DoImagePreviewEvent(this, CreateInteractionArgs());
            ShowMediaSummaryEvent(this, new ImageItemHoverEventArgs(Data));
        }

        private void OnItemMouseLeaveBehaviour()
        {
            if (_item != null)
                _item.IsPreviewed = false;
            UndoImagePreviewEvent(this, CreateInteractionArgs());
            HideMediaSummaryEvent();
        }

        private void OnItemFlowStackIfNeeded()
        {
            FlowStackIfNeededEvent(this, EventArgs.Empty);
        }

        private void OnItemSelected(object sender, FenterixItemSelectionChangedArgs<ITimelineItemViewModelBase> e)
        {
            UpdateBrushes();
            // A selected item pins its summary; deselecting leaves the summary to whoever releases it.
            if (e.IsSelected)
                FixMediaSummaryEvent(this, e);
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateBrushes();
        }

        private void OnItemBrushesUpdated(object sender, EventArgs e)
        {
            UpdateBrushes();
        }

        /// <summary>
        /// A selected item shows the selected border, a previewed one the preview border, any other
        /// none; the item's opacity applies to both the image and its mirror.
        /// </summary>
        private void UpdateBrushes()
        {
            if (_item == null)
            {
                _material.Brush = Data.BrushWithoutBorder;
                return;
            }

            var brush = _item.IsSelected ? _item.BrushWithSelectedBorder : _item.IsPreviewed ? _item.BrushWithPreviewedBorder : _item.BrushWithoutBorder;
            var mirrorBrush = _item.IsSelected ? _item.MirrorBrushWithSelectedBorder : _item.IsPreviewed ? _item.MirrorBrushWithPreviewedBorder : _item.MirrorBrushWithoutBorder;
            _material.Brush = WithOpacity(brush, _item.Opacity);
            MirrorControl.MirrorMaterial.Brush = WithOpacity(mirrorBrush, _item.Opacity);
        }

        private static Brush WithOpacity(Brush brush, double opacity)
        {
            if (brush == null || opacity >= 1.0)
                return brush;

            var result = brush.CloneCurrentValue();
            result.Opacity = opacity;
            return result;
        }

        private void OnTranslateTransformationChanged(object sender, EventArgs e)
        {
            var isOnRightHalf = TranslateTransformation.OffsetX < 0;
            if (isOnRightHalf == _isOnRightHalf)
                return;

            _isOnRightHalf = isOnRightHalf;
            HalfChangedEvent(this, EventArgs.Empty);
        }
    }
}
