/*
 * Lets the user turn the panorama curve by dragging on this control. A left press records the
 * pointer's direction from a pivot point and the view model's current Rotation. Each move while
 * the mouse is captured sets Rotation to that stored value plus the signed angle swept since the
 * press, and release ends the drag. Hovering swaps the icon to a highlight bitmap, and leaving
 * restores whatever image the control held when it loaded.
 */
using System;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Debugging;
using Evvovik.Presentation.VolumeAdjustment.Contracts;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Point = System.Windows.Point;
using UserControl = System.Windows.Controls.UserControl;
using Vector = System.Windows.Vector;

namespace Evvovik.Presentation.VolumeAdjustment
{
    /// <summary>
    /// Interaction logic for PanoramaCurveRotatorView.xaml
    /// </summary>
    public partial class PanoramaCurveRotatorView : UserControl, IView<IPanoramaCurveEditorViewModel>
    {
        #region Constructors

        public PanoramaCurveRotatorView()
        {
            InitializeComponent();
            // The highlight image is created once here; the normal image is only known after
            // loading, so it is captured in the Loaded handler instead.
            _overImg = new BitmapImage(new Uri("pack://application:,,,/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/IconRestore_2Over.png"));

            if (DesignTime.IsInDesignMode == false)
                this.RegisterForDebug();
        }

        #endregion Constructors

        #region Properties

        public IPanoramaCurveEditorViewModel ViewModel { get; set; }
        /// <summary>
        /// Together with TargetControlHeight, gives the size of the area whose centre is the pivot;
        /// the halves are taken at each press, so a size change is picked up by the next drag but
        /// not during one.
        /// </summary>
        public double TargetControlWidth
        {
            get { return (double)GetValue(TargetControlWidthProperty); }
            set { SetValue(TargetControlWidthProperty, value); }
        }

        public double TargetControlHeight
        {
            get { return (double)GetValue(TargetControlHeightProperty); }
            set { SetValue(TargetControlHeightProperty, value); }
        }

        public static readonly DependencyProperty TargetControlWidthProperty =
            DependencyProperty.Register("TargetControlWidth", typeof(double), typeof(PanoramaCurveRotatorView));

        public static readonly DependencyProperty TargetControlHeightProperty =
            DependencyProperty.Register("TargetControlHeight", typeof(double), typeof(PanoramaCurveRotatorView));

        #endregion

        #region Overrides

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            _lastMousePosition = e.GetPosition(this);
            _halfWidth = TargetControlWidth / 2.0;
            _halfHeight = TargetControlHeight / 2.0;
            // Direction from the pointer toward the pivot, in this control's coordinates,
            // normalized so only its angle matters. For a 200 by 100 target the pivot is (100,
            // 50), and a press at (150, 50) gives (-50, 0), normalized to (-1, 0).
            _toLastMousePosition = new Vector(_halfWidth - _lastMousePosition.X, _halfHeight - _lastMousePosition.Y);
            _toLastMousePosition.Normalize();
            // Rotation is stored at press so each move sets an absolute value measured from the
            // press instead of adding increments to the previous move.
            _lastRotatValue = ViewModel.Rotation;
            CaptureMouse();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Moves without a prior left press on this control are ignored; mouse capture is what
            // marks a drag as active.
            if (IsMouseCaptured == false)
                return;
            Point currentMousePosition = e.GetPosition(this);
            Vector currentDirection = new Vector(_halfWidth - currentMousePosition.X, _halfHeight - currentMousePosition.Y);
            currentDirection.Normalize();
            // Signed angle in degrees from the press direction to the current one. Continuing the
            // example, moving to (100, 0) gives direction (0, 1), and the angle from (-1, 0) is
            // -90, so Rotation becomes its pressed value minus 90.
            double angleBetween = Vector.AngleBetween(_toLastMousePosition, currentDirection);
            ViewModel.Rotation = angleBetween + _lastRotatValue;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // Releasing capture makes later OnMouseMove calls return early, which ends the drag.
            ReleaseMouseCapture();
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            rotImg.Source = _overImg;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            // _defaultImg stays null until the control has loaded.
            rotImg.Source = _defaultImg;
        }

        #endregion Overrides

        #region Fields

        private readonly ImageSource _overImg;
        private Point _lastMousePosition;
        private double _lastRotatValue;
        private Vector _toLastMousePosition;
        private double _halfWidth;
        private double _halfHeight;
        private ImageSource _defaultImg;

        #endregion Fields

        #region Events Handler

        private void PanoramaCurveRotatorView_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Stores the image set in markup so OnMouseLeave can restore it after a hover.
            _defaultImg = rotImg.Source;
        }

        #endregion Events Handler
    }
}
