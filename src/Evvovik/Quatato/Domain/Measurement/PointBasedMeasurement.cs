using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Domain.Measurement
{
    /// <summary>
    /// A measurement defined by control points in patient coordinates (mm), up to MaxControlPoints of
    /// them. Adding, removing or moving a point raises GeometryChanged; the scene models listen to the
    /// added, removed and creation-finished events.
    /// </summary>
    public class PointBasedMeasurement : IEnumerable<ControlPoint>, IPosition3D
    {
        private readonly List<ControlPoint> _controlPoints = new List<ControlPoint>();

        /// <summary>
        /// A reference measurement: any number of points.
        /// </summary>
        public PointBasedMeasurement()
            : this(int.MaxValue, Enumerable.Empty<Point3D>())
        {
        }

        protected PointBasedMeasurement(int maxControlPoints, IEnumerable<Point3D> points)
        {
            MaxControlPoints = maxControlPoints;
            foreach (var point in points)
            {
                Add(point);
            }
        }

        public event EventHandler<ControlPointEventArgs> ControlPointAddedEvent;

        public event EventHandler ControlPointRemovedEvent;

        public event EventHandler CreationFinishedEvent;

        /// <summary>
        /// The points were added, removed or moved.
        /// </summary>
        protected event EventHandler GeometryChanged;

        public int MaxControlPoints { get; }

        public int Count => _controlPoints.Count;

        public ControlPoint this[int index] => _controlPoints[index];

        public IEnumerable<Point3D> Points => _controlPoints.Select(controlPoint => controlPoint.Position);

        /// <summary>
        /// A measurement can be finished once all its points are set.
        /// </summary>
        public virtual bool CanBeFinished => Count >= MaxControlPoints;

        /// <summary>
        /// The value shown beside the measurement; empty for a reference measurement.
        /// </summary>
        public virtual string MeasurementText => string.Empty;

        /// <summary>
        /// The position of the first point; setting it moves all points by the same offset.
        /// </summary>
        public Point3D Position
        {
            get { return Count == 0 ? new Point3D() : _controlPoints[0].Position; }
            set
            {
                if (Count == 0)
                {
                    return;
                }
                var offset = value - _controlPoints[0].Position;
                foreach (var controlPoint in _controlPoints)
                {
                    controlPoint.Position += offset;
                }
            }
        }

        /// <summary>
        /// Adds a point at the end; a measurement that holds MaxControlPoints takes no more.
        /// </summary>
        public ControlPoint Add(Point3D position)
        {
            if (Count >= MaxControlPoints)
            {
                throw new InvalidOperationException("The measurement holds its " + MaxControlPoints + " control points.");
            }
            var controlPoint = new ControlPoint(position);
            controlPoint.PropertyChanged += OnControlPointChanged;
            _controlPoints.Add(controlPoint);
            ControlPointAddedEvent?.Invoke(this, new ControlPointEventArgs(_controlPoints.Count - 1, controlPoint));
            GeometryChanged?.Invoke(this, EventArgs.Empty);
            return controlPoint;
        }

        public void RemoveAt(int index)
        {
            var controlPoint = _controlPoints[index];
            controlPoint.PropertyChanged -= OnControlPointChanged;
            _controlPoints.RemoveAt(index);
            ControlPointRemovedEvent?.Invoke(this, new ControlPointEventArgs(index, controlPoint));
            GeometryChanged?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseCreationFinishedEvent()
        {
            CreationFinishedEvent?.Invoke(this, EventArgs.Empty);
        }

        public IEnumerator<ControlPoint> GetEnumerator()
        {
            return _controlPoints.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void OnControlPointChanged(object sender, PropertyChangedEventArgs e)
        {
            GeometryChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
