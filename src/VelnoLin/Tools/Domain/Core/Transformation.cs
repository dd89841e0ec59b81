/*
 * Holds one object's 3D transform matrix and composes it with the matrices of its parent chain.
 * Setting Matrix raises PropertyChanged, whose handlers are kept in a WeakEvent instance rather
 * than a delegate field.
 */
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using VelnoLin.Infrastructure.Core.Weak;

namespace VelnoLin.Tools.Domain.Core
{
    public class Transformation : INotifyPropertyChanged
    {

        private Matrix3D _matrix;

        private readonly WeakEvent _propertyChangedWeakEvent;
        public event PropertyChangedEventHandler PropertyChanged { add => _propertyChangedWeakEvent.AddHandler(value); remove => _propertyChangedWeakEvent.RemoveHandler(value); }

        public Transformation()
        {
            // Must be created before Matrix is assigned, because the setter raises the event
            // through this object.
            _propertyChangedWeakEvent = new WeakEvent();
            Matrix = Matrix3D.Identity;
        }

        public Matrix3D Matrix
        {
            get => _matrix;
            set
            {
                _matrix = value;
                RaisePropertyChanged("Matrix");
            }
        }

        public ITransformable Parent { get; set; }

        public Transformation Clone()
        {
            // The clone gets its own weak event object, so listeners attached to either one are
            // raised only by that one; the clone shares this instance's Parent.
            Transformation clone = new Transformation { Parent = Parent };
            // Writes the field directly, so the clone raises no PropertyChanged while being built.
            clone._matrix = new Matrix3D(Matrix.M11, Matrix.M12, Matrix.M13, Matrix.M14, Matrix.M21, Matrix.M22, Matrix.M23, Matrix.M24, Matrix.M31, Matrix.M32, Matrix.M33, Matrix.M34, Matrix.OffsetX, Matrix.OffsetY, Matrix.OffsetZ, Matrix.M44);
            return clone;
        }
        public Matrix3D GetFinalMatrix()
        {

            // Multiplies the local matrix by each ancestor's matrix, child to root, so the local
            // part applies first; for example, a local translation of (1,0,0) under a parent scale
            // of 2 moves the origin to (2,0,0).
            Matrix3D finalMatrix = Matrix;

            ITransformable parent = Parent;
            // The walk stops at the first ancestor whose transform has no Parent.
            while (parent != null)
            {
                finalMatrix *= parent.CurrentTransform.Matrix;
                parent = parent.CurrentTransform.Parent;
            }
            return finalMatrix;
        }

        private void RaisePropertyChanged(string propertyName)
        {
            _propertyChangedWeakEvent.RaiseEvent(this, new PropertyChangedEventArgs(propertyName));
        }


    }
}
