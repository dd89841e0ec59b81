using System;
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Domain.Measurement
{
    /// <summary>
    /// The angle at the second of three points (the vertex) between the legs to the first and the third,
    /// in degrees.
    /// </summary>
    public class AngleMeasurement : PointBasedMeasurement
    {
        public AngleMeasurement()
            : base(3, new Point3D[0])
        {
            GeometryChanged += (sender, args) => AngleChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        public AngleMeasurement(Point3D first, Point3D vertex, Point3D third)
            : base(3, new[] { first, vertex, third })
        {
            GeometryChanged += (sender, args) => AngleChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler AngleChangedEvent;

        /// <summary>
        /// 0 until all three points are set, or while a leg has no length.
        /// </summary>
        public double Angle
        {
            get
            {
                if (Count < 3)
                {
                    return 0.0;
                }
                var first = this[0].Position - this[1].Position;
                var third = this[2].Position - this[1].Position;
                if (first.Length == 0.0 || third.Length == 0.0)
                {
                    return 0.0;
                }
                return Vector3D.AngleBetween(first, third);
            }
        }

        public override string MeasurementText => Angle.ToString("0.0") + "\u00B0";
    }
}
