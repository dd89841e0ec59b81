/*
 * Draws a ring with outer size Radius and inner size InnerRadius, and keeps only the arc that runs
 * clockwise from the top to a computed angle, so the filled part follows Value within Minimum and
 * Maximum. Any change to Value, Minimum, DefaultValue or Maximum goes through HandleValueChanged
 * to OnHandleValueChange. That method stores the angle from PotiButtonCalculationHelper in Angle
 * and asks for a redraw. DefiningGeometry then builds the ring and subtracts the polygon from
 * GetClippingShape. That polygon covers the bounding square except the wedge between the top and
 * Angle. Radius and InnerRadius register no change callback, so a new radius takes effect only
 * when the geometry is next rebuilt.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using VelnoLin.Presentation.Controls.PotiButton.Utilities;

namespace VelnoLin.Presentation.Controls.PotiButton
{
    /// <summary>
    /// Represents an object that draws a segment of a circle.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This shape is an addition to existing shapes that
    /// the WPF provides. It should exhibit the same type 
    /// of behavior as those other shapes.
    /// </para>
    /// </remarks>
    public class CircleSegment : Shape
    {
        /// <summary>
        /// Identifies the Radius dependency property.
        /// </summary>
        public static readonly DependencyProperty RadiusProperty =
            DependencyProperty.Register(nameof(Radius),
                typeof(double),
                typeof(CircleSegment),
                new PropertyMetadata(0.0));

        /// <summary>
        /// Identifies the InnerRadius dependency property.
        /// </summary>
        public static readonly DependencyProperty InnerRadiusProperty =
            DependencyProperty.Register(nameof(InnerRadius),
                typeof(double),
                typeof(CircleSegment),
                new PropertyMetadata(0.0));

        /// <summary>
        /// Identifies the Value dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value),
                typeof(double),
                typeof(CircleSegment),
                new PropertyMetadata(0.0,
                    HandleValueChanged));

        /// <summary>
        /// Identifies the Minimum dependency property.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register(nameof(Minimum),
                typeof(double),
                typeof(CircleSegment),
                new PropertyMetadata(0.0,
                    HandleValueChanged));

        /// <summary>
        /// Identifies the DefaultValue dependency property.
        /// </summary>
        public static readonly DependencyProperty DefaultValueProperty =
            DependencyProperty.Register(nameof(DefaultValue),
                typeof(double),
                typeof(CircleSegment),
                new PropertyMetadata(0.0,
                    HandleValueChanged));

        /// <summary>
        /// Identifies the Maximum dependency property.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(nameof(Maximum),
                typeof(double),
                typeof(CircleSegment),
                new PropertyMetadata(0.0,
                    HandleValueChanged));


        /// <summary>
        /// Gets or sets the Value property.
        /// </summary>
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Default value property.
        /// </summary>
        public double DefaultValue
        {
            get { return (double)GetValue(DefaultValueProperty); }
            set { SetValue(DefaultValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Minimum property.
        /// </summary>
        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Maximum property.
        /// </summary>
        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public double Radius
        {
            get { return (double)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }

        public double InnerRadius
        {
            get { return (double)GetValue(InnerRadiusProperty); }
            set { SetValue(InnerRadiusProperty, value); }
        }


        /// <summary>
        /// Gets a value that represents the System.Windows.Media.Geometry of 
        /// the circle segment to draw.
        /// </summary>
        protected override Geometry DefiningGeometry
        {
            get
            {
                // The bounding square runs from (0,0) to (2R,2R), so the inner circle's centre
                // taken from the outer bounds is (R,R), and GetClippingShape uses the same square
                // coordinates. An InnerRadius of 0 leaves a full disc, and one at or above Radius
                // leaves nothing to draw.
                var outerCircle = new EllipseGeometry(new Rect(new Size(Radius*2, Radius*2)));
                var innerCircle = new EllipseGeometry(new Point(outerCircle.Bounds.Width/2, outerCircle.Bounds.Width/2),
                    InnerRadius, InnerRadius);

                var bigCircle = new CombinedGeometry(GeometryCombineMode.Exclude, outerCircle, innerCircle);
                var segment = new PathGeometry(new PathFigureCollection {GetClippingShape(Angle)});

                // Subtracting the clip polygon leaves only the wedge of the ring from the top
                // clockwise to Angle. An Angle of 0 removes the whole ring, and 360 keeps all of
                // it.
                return new CombinedGeometry(GeometryCombineMode.Exclude, bigCircle, segment);
            }
        }

        /// <summary>
        /// Degrees clockwise from the top of the ring. It stays 0 until OnHandleValueChange stores
        /// a result, and it keeps its last value whenever the range check returns early.
        /// </summary>
        private double Angle { get; set; }


        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // The geometry depends on Radius rather than on the render size, but a size change
            // still forces a redraw, so DefiningGeometry is read again.
            InvalidateVisual();
        }


        private static void HandleValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var circle = d as CircleSegment;
            if (circle != null)
            {
                circle.OnHandleValueChange();
            }
        }


        private void OnHandleValueChange()
        {
            // Builds a range centred on DefaultValue from the larger of its two distances to the
            // limits, used only for the zero-width test below. For Minimum 0, Maximum 100 and
            // DefaultValue 20 the distances are 80 and 20, so the range becomes -60 to 100.
            var maximumSegment = Maximum - DefaultValue;
            var minimumSegment = DefaultValue - Minimum;
            if (maximumSegment > minimumSegment)
            {
                minimumSegment = DefaultValue - maximumSegment;
                maximumSegment = DefaultValue + maximumSegment;
            }
            else
            {
                maximumSegment = DefaultValue + minimumSegment;
                minimumSegment = DefaultValue - minimumSegment;
            }

            // A range narrower than 0.001, as when all four properties still hold their 0
            // defaults, returns without touching Angle or the drawing.
            if (Math.Abs(maximumSegment - minimumSegment) < 0.001)
            {
                return;
            }

            var angle = PotiButtonCalculationHelper.CalculateAngele(Maximum, DefaultValue, Minimum, Value);
            // A non-finite result falls back to 0, which draws no arc, so the clip polygon gets a
            // usable number.
            if (double.IsInfinity(angle) || double.IsNaN(angle))
            {
                Angle = 0;
            }
            else
            {
                Angle = angle;
            }
            InvalidateVisual();   
        }


        /// <summary>
        /// Returns a geometry that represents the area clipped by the segment stroke
        /// </summary>
        private PathFigure GetClippingShape(double angle)
        {
            // The polygon starts at the top centre (R,0), goes to the centre, then to the point
            // where the angle meets the bounding square, and then runs clockwise through the
            // square's corners back to the start. The edge point moves linearly along the sides,
            // so it lies exactly on the angle's ray only at multiples of 45 degrees.
            var path = new PathFigure
            {
                StartPoint = new Point(Radius, 0)
            };

            var center = new LineSegment(new Point(Radius, Radius), true) { IsSmoothJoin = true };
            path.Segments.Add(center);

            // 0° da von unserem Segment aus nach oben.
            if (angle <= 45)
            {
                // Right half of the top edge: 0 maps to (R,0) and 45 to the corner (2R,0), and
                // 22.5 with R = 50 gives (75,0). Negative angles also land in this branch, left of
                // the top centre.
                var end = new LineSegment(new Point(Radius + (angle * Radius / 45), 0), true) { IsSmoothJoin = true };
                path.Segments.Add(end);

                var middle = new LineSegment(new Point(Radius * 2, 0), true) { IsSmoothJoin = true };
                path.Segments.Add(middle);

                middle = new LineSegment(new Point(Radius * 2, Radius * 2), true) { IsSmoothJoin = true };
                path.Segments.Add(middle);

                middle = new LineSegment(new Point(0, Radius * 2), true) { IsSmoothJoin = true };
                path.Segments.Add(middle);

                middle = new LineSegment(new Point(0, 0), true) { IsSmoothJoin = true };
                path.Segments.Add(middle);

                path.IsClosed = true;
                return path;
            }

            // bis 135°
            if (angle > 45 && angle <= 135)
            {
                // Right edge: 45 maps to (2R,0), 90 to (2R,R) and 135 to (2R,2R).
                var middle = new LineSegment(new Point(Radius * 2, (angle - 45) * (Radius * 2) / 90), true)
                {
                    IsSmoothJoin = true
                };
                path.Segments.Add(middle);

                middle = new LineSegment(new Point(Radius * 2, Radius * 2), true) { IsSmoothJoin = true };
                path.Segments.Add(middle);

                middle = new LineSegment(new Point(0, Radius * 2), true) { IsSmoothJoin = true };
                path.Segments.Add(middle);

                middle = new LineSegment(new Point(0, 0), true) { IsSmoothJoin = true };
                path.Segments.Add(middle);

                path.IsClosed = true;
                return path;
            }

            // bis 180°
            if (angle > 135 && angle <= 180)
            {
                // Right half of the bottom edge, moving left: 135 gives x = 2R and 180 gives x =
                // R.
                var angleDiff = Radius - ((angle - 135) * Radius / 45);

                var middle = new LineSegment(new Point(Radius + angleDiff, Radius*2), true) {IsSmoothJoin = true};
                path.Segments.Add(middle);

                middle = new LineSegment(new Point(0, Radius * 2), true) { IsSmoothJoin = true };
                path.Segments.Add(middle);

                middle = new LineSegment(new Point(0, 0), true) { IsSmoothJoin = true };
                path.Segments.Add(middle);

                path.IsClosed = true;
                return path;
            }

            // bis 225°
            if (angle > 180 && angle <= 225)
            {
                // Left half of the bottom edge: 180 gives (R,2R) and 225 gives (0,2R).
                var middle = new LineSegment(new Point(Radius - ((angle - 180) * Radius / 45), Radius * 2), true) { IsSmoothJoin = true };
                path.Segments.Add(middle);

                middle = new LineSegment(new Point(0, Radius * 2), true) { IsSmoothJoin = true };
                path.Segments.Add(middle);

                middle = new LineSegment(new Point(0, 0), true) { IsSmoothJoin = true };
                path.Segments.Add(middle);

                path.IsClosed = true;
                return path;
            }

            // bis 315°
            if (angle > 225 && angle <= 315)
            {
                // Left edge, moving up: 225 gives y = 2R, 270 gives R and 315 gives 0.
                var angleDiff = (Radius*2) - ((angle - 225) * (Radius * 2) / 90);

                var middle = new LineSegment(new Point(0, angleDiff), true) {IsSmoothJoin = true};
                path.Segments.Add(middle);

                middle = new LineSegment(new Point(0, 0), true) { IsSmoothJoin = true };
                path.Segments.Add(middle);

                path.IsClosed = true;
                return path;
            }
            
            // bis 360°
            if (angle > 315 && angle <= 360)
            {
                // Left half of the top edge: 315 gives (0,0) and 360 gives (R,0). At 360 the
                // closed figure has no area, so the full ring shows.
                var end = new LineSegment(new Point((angle - 315) * Radius / 45, 0), true) { IsSmoothJoin = true };
                path.Segments.Add(end);

                path.IsClosed = true;
                return path;
            }

            // Only angles above 360 reach this point. The figure holds just the start and centre
            // points, has no area and clips nothing.
            path.IsClosed = true;
            return path;
        }
    }
}
