/*
 * A rectangle in 3D given by a corner point P and two edge vectors U and V that keep their
 * lengths. Six presets place it at the origin on axis pairs. GetToWorldTransformation turns the
 * normalized directions plus P into an affine matrix, and Normal gives the unit cross product of U
 * and V.
 */
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Utilities
{
    /// <summary>
    /// OrientedRectangle struct u, v not normalized
    /// </summary>
    public struct OrientedRectangle
    {
        /// <summary>
        /// Every preset has unit edges at the origin; each Flipped variant negates only U, which
        /// reverses the normal, e.g. Axial gives X×Y = (0,0,1) and FlippedAxial gives (-X)×Y =
        /// (0,0,-1).
        /// </summary>
        public static readonly OrientedRectangle Axial = new OrientedRectangle{ P = new Point3D(0,0,0), U = new Vector3D(1,0,0), V = new Vector3D(0,1,0) };
        public static readonly OrientedRectangle FlippedAxial = new OrientedRectangle{ P = new Point3D(0,0,0), U = new Vector3D(-1,0,0), V = new Vector3D(0,1,0) };
        public static readonly OrientedRectangle Sagittal = new OrientedRectangle{ P = new Point3D(0, 0, 0), U = new Vector3D(0, -1, 0), V = new Vector3D(0, 0, 1)};
        public static readonly OrientedRectangle FlippedSagittal = new OrientedRectangle{ P = new Point3D(0,0,0), U = new Vector3D(0,1,0), V = new Vector3D(0,0,1) };
        public static readonly OrientedRectangle Coronal = new OrientedRectangle{ P = new Point3D(0, 0, 0), U = new Vector3D(1, 0, 0), V = new Vector3D(0, 0, 1)};
        public static readonly OrientedRectangle FlippedCoronal = new OrientedRectangle{ P = new Point3D(0,0,0), U = new Vector3D(-1,0,0), V = new Vector3D(0,0,1) };

        /// <summary>
        /// Public mutable fields; U and V may have any length and nothing enforces that they are
        /// orthogonal.
        /// </summary>
        public Point3D P;
        public Vector3D U;
        public Vector3D V;

        public override string ToString()
        {
            return string.Format("OrientedRect. (P:{0} U:{1} V:{2})", P, U, V);
        }

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }
            var otherRectangle = (OrientedRectangle)obj;
            // Components are compared exactly, with no tolerance for rounding.
            return P.Equals(otherRectangle.P) && U.Equals(otherRectangle.U) && V.Equals(otherRectangle.V);
        }

        public override int GetHashCode()
        {
            // Built from the same three fields as Equals, so equal rectangles hash equally.
            return P.GetHashCode() + 17 * U.GetHashCode() + 31 * V.GetHashCode();
        }

        /// <summary>
        /// Returns the Affine Transformation matrix that will transform this plane to world coordinates.
        /// </summary>
        /// <returns>The affine transformation matrix.</returns>
        public Matrix3D GetToWorldTransformation()
        {
            var orientedPlaneP = P;
            var orientedPlaneU = U;
            var orientedPlaneV = V;
            // The copies are normalized so the matrix rows are unit length whatever the edge
            // lengths; U and V themselves stay unchanged because Vector3D is a struct.
            orientedPlaneU.Normalize();
            orientedPlaneV.Normalize();
            var orientedPlaneN = Vector3D.CrossProduct(orientedPlaneU, orientedPlaneV);
            // Normalized again because U and V need not be orthogonal, and then their cross
            // product can be shorter than 1.
            orientedPlaneN.Normalize();

            // WPF transforms row vectors, so with U, V and N as rows local (1,0,0) maps to U,
            // (0,1,0) to V and (0,0,1) to N.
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

            var translation = new Matrix3D { OffsetX = orientedPlaneP.X, OffsetY = orientedPlaneP.Y, OffsetZ = orientedPlaneP.Z };

            // The rotation applies first and the translation second, so the local origin lands on
            // P; e.g. Axial with P = (5,0,0) maps local (1,0,0) to (6,0,0).
            return Matrix3D.Multiply(matrix, translation);
        }

        public Vector3D Normal()
        {
            // Uses the raw edges; if U and V are parallel or zero the cross product has zero
            // length and normalizing yields NaN components.
            var normal = Vector3D.CrossProduct(U, V);
            normal.Normalize();
            return normal;
        }
    }
}
