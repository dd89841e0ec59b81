using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Domain.Measurement
{
    /// <summary>
    /// A freehand line through any number of points; its length is the sum of its segments, in mm.
    /// </summary>
    public class LineStripMeasurement : PointBasedMeasurement
    {
        public LineStripMeasurement()
            : this(Enumerable.Empty<Point3D>())
        {
        }

        public LineStripMeasurement(IEnumerable<Point3D> points)
            : base(int.MaxValue, points)
        {
            GeometryChanged += (sender, args) => LengthChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler LengthChangedEvent;

        public double Length
        {
            get
            {
                var length = 0.0;
                for (var i = 1; i < Count; i++)
                {
                    length += (this[i].Position - this[i - 1].Position).Length;
                }
                return length;
            }
        }

        /// <summary>
        /// A line needs two points.
        /// </summary>
        public override bool CanBeFinished => Count >= 2;

        public override string MeasurementText => Length.ToString("0.0") + " mm";
    }
}
