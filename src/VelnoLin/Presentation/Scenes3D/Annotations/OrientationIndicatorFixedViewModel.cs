/*
 * Builds a fixed orientation indicator whose transformation matrix is computed once, at
 * construction, from a given direction, with the Z axis as up.
 */
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using System.Windows.Media.Media3D;

namespace VelnoLin.Presentation.Scenes3D.Annotations
{
    public class OrientationIndicatorFixedViewModel
        : OrientationIndicatorBaseViewModel
    {
        #region constructor

        public OrientationIndicatorFixedViewModel(Vector3D direction, 
            INotifyPropertyChangedListener notifyPropertyChangedListener)
            : base(notifyPropertyChangedListener)
        {
            // The matrix is set only here, and no listener is attached, so the indicator keeps
            // this orientation.
            TransformationMatrix = GetTransformationMatrix(direction);
        }

        #endregion

        #region private methods

        /// <summary>
        /// The rows are right = direction × up, then direction, then up. For example, direction
        /// (0,1,0) gives right (1,0,0), which is the identity matrix. The rows are orthonormal only
        /// for a unit direction in the XY plane. A direction along Z gives a zero right row.
        /// </summary>
        private static Matrix3D GetTransformationMatrix(Vector3D direction)
        {
                // Create a basis vector for the up direction
                var up = new Vector3D(0, 0, 1); // Z-axis as up

                // Compute the right vector using cross product
                var right = Vector3D.CrossProduct(direction, up);

                // Construct the transformation matrix
                return new Matrix3D(
                    right.X, right.Y, right.Z, 0,
                    direction.X, direction.Y, direction.Z, 0,
                    up.X, up.Y, up.Z, 0,
                    0, 0, 0, 1);
        }

        #endregion
    }
}
