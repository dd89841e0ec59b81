using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Domain.Measurement
{
    /// <summary>
    /// Undoable adding of a control point at the end of a measurement; undo removes that point again.
    /// </summary>
    public class AddControlPointAction : ActionBase
    {
        private readonly PointBasedMeasurement _measurement;
        private readonly Point3D _position;
        private int _index = -1;

        public AddControlPointAction(PointBasedMeasurement measurement, Point3D position)
        {
            _measurement = measurement;
            _position = position;
        }

        protected override void OnDo()
        {
            _measurement.Add(_position);
            _index = _measurement.Count - 1;
        }

        protected override void OnRedo()
        {
            OnDo();
        }

        protected override void OnUndo()
        {
            if (_index >= 0 && _index < _measurement.Count)
            {
                _measurement.RemoveAt(_index);
            }
            _index = -1;
        }
    }
}
