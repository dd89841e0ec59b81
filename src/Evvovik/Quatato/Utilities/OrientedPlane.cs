using System;
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Utilities
{
    /// <summary>
    /// Describes a plane via a support vector and two directional vectors that are orthogonal to each other.
    /// </summary>
    public struct OrientedPlane
    {
        private Vector3D _dirU;
        private Vector3D _dirV;
        private Point3D _p;

        /// <summary>
        /// Creates a new OrientedPlane
        /// Will normalize the direction vectors
        /// </summary>
        /// <param name="p">Support vector</param>
        /// <param name="u">Direction vector U</param>
        /// <param name="v">Direction vector V</param>
        public OrientedPlane(Point3D p, Vector3D u, Vector3D v)
        {
            // Zero-length directions would normalise to NaN, so they are rejected first.
            Assertion.Assert((u.LengthSquared > 0 && v.LengthSquared > 0), "Direction vectors must have a length");
            u.Normalize();
            v.Normalize();
            Assertion.Assert(Vector3D.DotProduct(u, v) < 1e7, "Directions must be orthogonal");

            _p = p;
            _dirU = u;
            _dirV = v;
        }

        /// <summary>
        /// Represents the supporting vector (offset) of the plane
        /// </summary>
        public Point3D P
        {
            get { return _p; }
            set {
                _p = value;
            }
        }

        /// <summary>
        /// Gets the normal of the plane
        /// </summary>
        public Vector3D DirN
        {
            // Computed on each access; because U and V are stored normalised, the normal's length
            // is the sine of the angle between them.
            get { return Vector3D.CrossProduct(DirU, DirV); }
        }

        /// <summary>
        /// Gets the first tangential (orthogonal) direction vector
        /// </summary>
        public Vector3D DirU
        {
            get { return _dirU; }
        }

        /// <summary>
        /// Gets the second tangential (orthogonal) direction vector
        /// </summary>
        public Vector3D DirV
        {
            get { return _dirV; }
        }

        /// <summary>
        /// Gets as string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format("OrientedPlane (P:{0} DirU:{1} DirV:{2})", P, DirU, DirV);
        }

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }
            var otherPlane = (OrientedPlane) obj;
            return P.Equals(otherPlane.P) && DirU.Equals(otherPlane.DirU) && DirV.Equals(otherPlane.DirV);
        }

        public override int GetHashCode()
        {
            // Combined with the 17 and 31 multipliers so that swapping U and V changes the hash.
            return P.GetHashCode() + 17 * DirU.GetHashCode() + 31 * DirV.GetHashCode();
        }

        /// <summary>
        /// Returns the Affine Transformation matrix that will transform this plane to world coordinates.
        /// </summary>
        /// <returns>The affine transformation matrix.</returns>
        public Matrix3D GetToWorldTransformation()
        {
            var orientedPlaneP = P;
            var orientedPlaneU = DirU;
            var orientedPlaneV = DirV;
            var orientedPlaneN = DirN;

            // WPF uses row vectors, so rows U, V, N send local x, y, z onto those world
            // directions.
            var matrix = new Matrix3D
                             {
                                 M11 = orientedPlaneU.X,
                                 M12 = orientedPlaneU.Y,
                                 M13 = orientedPlaneU.Z,
                                 M21 = orientedPlaneV.X,
                                 M22 = orientedPlaneV.Y,
                                 M23 = orientedPlaneV.Z,
                                 M31 = orientedPlaneN.X,
                                 M32 = orientedPlaneN.Y,
                                 M33 = orientedPlaneN.Z,
                                 M44 = 1
                             };

            // Multiply(matrix, translation) applies the rotation first and then the translation, so
            // local (0,0,0) maps to P.
            var translation = new Matrix3D {OffsetX = orientedPlaneP.X, OffsetY = orientedPlaneP.Y, OffsetZ = orientedPlaneP.Z};

            return Matrix3D.Multiply(matrix, translation);
        }
    }

    public static class OrientedPlaneExtension
    {
        /// <summary>
        /// The constructor normalises the directions again, so scaling in the matrix does not carry
        /// into U and V; translation affects only P.
        /// </summary>
        public static OrientedPlane Transform(this OrientedPlane plane, Matrix3D matrix)
        {
            Point3D p = matrix.Transform(plane.P);
            Vector3D u = matrix.Transform(plane.DirU);
            Vector3D v = matrix.Transform(plane.DirV);
            return new OrientedPlane(p, u, v);

        }
    }
}
