using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools;

namespace Evvovik.Presentation.VolumeAdjustment
{
    /// <summary>
    /// Rotation controll for 2d/3d cephalometry.
    /// </summary>
    public class RotationControl : System.Windows.Controls.Control
    {
        static RotationControl()
        {
            AngleProperty = DependencyProperty.Register("Angle", typeof(double), typeof(RotationControl),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
            MinValueProperty = DependencyPropertyUtil.Register<double, RotationControl>(i => i.MinValue);
            MaxValueProperty = DependencyPropertyUtil.Register<double, RotationControl>(i => i.MaxValue);
            IsPressedProperty = DependencyProperty.Register("IsPressed", typeof(bool), typeof(RotationControl), new PropertyMetadata(false));
            ControlColorProperty = DependencyProperty.Register("ControlColor", typeof(Brush), typeof(RotationControl), new PropertyMetadata(Brushes.LightSalmon));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(RotationControl), new FrameworkPropertyMetadata(typeof(RotationControl)));
        }

        /// <summary>
        /// Angle dependency property.
        /// </summary>
        public static readonly DependencyProperty AngleProperty;
        /// <summary>
        /// Min angle value as dependency property.
        /// </summary>
        public static readonly DependencyProperty MinValueProperty;
        /// <summary>
        /// Max angle value as dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty;
        /// <summary>
        /// Is button is pressed as dependency property.
        /// </summary>
        public static readonly DependencyProperty IsPressedProperty;
        /// <summary>
        /// Display color of the control as dependency property.
        /// </summary>
        public static readonly DependencyProperty ControlColorProperty;

        private FrameworkElement _mainControlGrid;

        /// <summary>
        /// Selection is pressed.
        /// </summary>
        public bool IsPressed
        {
            get { return (bool)GetValue(IsPressedProperty); }
            set { SetValue(IsPressedProperty, value); }
        }

        /// <summary>
        /// Color of control.
        /// </summary>
        public Brush ControlColor
        {
            get { return (Brush)GetValue(ControlColorProperty); }
            set { SetValue(ControlColorProperty, value); }
        }

        /// <summary>
        /// Min angle.
        /// </summary>
        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        /// <summary>
        /// Max angle.
        /// </summary>
        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        /// <summary>
        /// Angle value.
        /// </summary>
        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }

        /// <summary>
        /// Template was applies.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var rotationThumb = GetTemplateChild("RotationThumb") as FrameworkElement;
            _mainControlGrid = GetTemplateChild("MainGrid") as FrameworkElement;
            // Mouse moves read positions relative to MainGrid, so the template must provide it.
            Assertion.NotNull(_mainControlGrid, () => _mainControlGrid);
            if (rotationThumb != null)
            {
                rotationThumb.PreviewMouseLeftButtonDown += (sender, args) =>
                {
                    // The handler and the capture come first. Later mouse moves update Angle only
                    // while this control holds capture.
                    InteractionStarted.Invoke();
                    Mouse.Capture(this);
                };
            }
        }

        /// <summary>
        /// Mouse left button was released.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            // Any button release ends the interaction, not only the left button, and
            // InteractionFinished fires even if no drag started.
            Mouse.Capture(null);
            IsPressed = false;
            InteractionFinished.Invoke();
        }

        /// <summary>
        /// Mouse left button was pressed.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            IsPressed = true;
        }

        /// <summary>
        /// Mesures the desired size.
        /// </summary>
        /// <param name="constraint"></param>
        /// <returns></returns>
        protected override Size MeasureOverride(Size constraint)
        {
            // The control stays square at the smaller side so the rotation centre sits in the
            // middle. For example, a 200 by 120 constraint measures as 120 by 120.
            double minSize = Math.Min(constraint.Height, constraint.Width);

            return base.MeasureOverride(new Size(minSize, minSize));
        }

        /// <summary>
        /// Arranges the element.
        /// </summary>
        /// <param name="arrangeBounds"></param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            double minSize = Math.Min(arrangeBounds.Height, arrangeBounds.Width);

            return base.ArrangeOverride(new Size(minSize, minSize));
        }

        /// <summary>
        /// Mouse moved over element.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (Mouse.Captured == this)
            {
                Point mousposition = Mouse.GetPosition(_mainControlGrid);
                // Height gives the X coordinate and Width gives Y. This only matches the true
                // centre while the grid is square.
                Point rotationCenter = new Point(_mainControlGrid.ActualHeight / 2, _mainControlGrid.ActualWidth / 2);
                // Atan only covers -90 to 90 degrees. The quadrant checks below extend it to -180
                // to 180. A pointer exactly above or below the centre divides by zero, and Atan of
                // an infinity gives plus or minus 90.
                double dBaseAngle = Math.Atan((mousposition.Y - rotationCenter.Y) / (mousposition.X - rotationCenter.X)) * 180.0 / Math.PI;
                if ((mousposition.X - rotationCenter.X) < 0)
                {
                    if ((mousposition.Y - rotationCenter.Y) < 0)
                    {
                        // Left of the centre: shift by 180 degrees, keeping the sign of Y.
                        // Example: dx = -1, dy = -1 gives 45, which becomes -135.
                        dBaseAngle = dBaseAngle - 180.0;
                    }
                    else
                    {
                        dBaseAngle = dBaseAngle + 180.0;
                    }
                }

                //// Angle should not be larger/smaller than specified
                //// dBaseAngle should be changed to the specific angle by which image needs to be rotated
                if (dBaseAngle > MaxValue)
                {
                    dBaseAngle = MaxValue;
                }

                if (dBaseAngle < MinValue)
                {
                    dBaseAngle = MinValue;
                }

                Angle = dBaseAngle;
            }
        }

        /// <summary>
        /// User starts interaction with the control.
        /// </summary>
        public event Action InteractionStarted = () => { };

        /// <summary>
        /// User finished iteration with the control.
        /// </summary>
        public event Action InteractionFinished = () => { };
    }

    public partial class RotationTranslationToMatrixConverter : IMultiValueConverter
    {
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("ConvertBack is not supported");
        }
    }
}
