using System;
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Domain.Measurement
{
    /// <summary>
    /// The distance between two points, in mm.
    /// </summary>
    public class DistanceMeasurement : PointBasedMeasurement
    {
        public DistanceMeasurement()
            : base(2, new Point3D[0])
        {
            GeometryChanged += (sender, args) => LengthChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        public DistanceMeasurement(Point3D start, Point3D end)
            : base(2, new[] { start, end })
        {
            GeometryChanged += (sender, args) => LengthChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler LengthChangedEvent;

        private double _mappingFactor = 1.0;
        private string _unitText = "mm";

        /// <summary>
        /// Shows the length in another unit: one unit of the points' coordinates is mappingFactor of unitText.
        /// </summary>
        public void UpdateUnit(double mappingFactor, string unitText)
        {
            _mappingFactor = mappingFactor;
            _unitText = unitText;
        }

        /// <summary>
        /// 0 until both points are set.
        /// </summary>
        public double Length => Count < 2 ? 0.0 : (this[1].Position - this[0].Position).Length;

        public override string MeasurementText => (Length * _mappingFactor).ToString("0.0") + " " + _unitText;
    }
}
