using System.Windows.Media.Media3D;
using VelnoLin.Tools.TypeMapping;
using System;

namespace VelnoLin.Tools.Extensions.Media {
    /// <summary>
    /// Oriented rectangle to define a plane in 3D space.
    /// </summary>
    public struct OrientedRectangle {
        private Point3D _p;
        private Vector3D _u;
        private Vector3D _v;

        /// <summary>
        /// Mapper for automatic serialization for this type.
        /// </summary>
        [Mapper]
        public static GenericTypeMapper MetaDataMapper { get; private set; }

        static void DefineMapV1() {
            MetaDataMapper = new GenericTypeMapper();
            // Version 1 map; P, U and V are the serialized state, so any new field must be added
            // here or it is lost on round trip.
            MetaDataMapper.DefineMap<OrientedRectangle>(1, "VelnoLin.Tools.Extensions.Media.OrientedRectangle", true)
                .Prop<Point3D, Point3D>(i => i.P, null, null, null)
                .Prop<Vector3D, Vector3D>(i => i.U, null, null, null)
                .Prop<Vector3D, Vector3D>(i => i.V, null, null, null);
        }

        /// <summary>
        /// Initialize class static data members, before first use; must be static
        /// </summary>
        [MapperInitialization]
        static void InitializeMapper() {
            // Called through the MapperInitialization attribute; until it runs, MetaDataMapper
            // stays null.
            DefineMapV1();
        }

        /// <summary>
        /// Origin point (lower left).
        /// </summary>
        public Point3D P
        {
            get => _p;
            set => _p = value;
        }

        /// <summary>
        /// Unit vector in U-axis (lower right).
        /// </summary>
        public Vector3D U
        {
            get => _u;
            set => _u = value;
        }

        /// <summary>
        /// Unit vector in V-axis (upper left).
        /// </summary>
        public Vector3D V
        {
            get => _v;
            set => _v = value;
        }

        /// <summary>
        /// Unit vector in N-axis (normal direction, starting from 4th corner).
        /// </summary>
        public Vector3D Normal {
            get {
                var v1 = U;
                // U and V are normalized before the cross product, so the result is a unit vector
                // even when they are not unit length; if they are parallel or zero, the result is
                // NaN.
                v1.Normalize();
                var v2 = V;
                v2.Normalize();
                var vc = Vector3D.CrossProduct(v1, v2);
                vc.Normalize();
                return vc;
            }
        }

        /// <summary>
        /// Axial view (XY-Planes).
        /// </summary>
        public static readonly OrientedRectangle Axial = new OrientedRectangle() {
            P = new Point3D(0d, 0d, 0d),
            U = new Vector3D(1d, 0d, 0d),
            V = new Vector3D(0d, 1d, 0d),
        };

        /// <summary>
        /// Axial view, flipped vertically (left-right, X-axis flipped).
        /// </summary>
        public static readonly OrientedRectangle FlippedAxial = new OrientedRectangle() {
            P = new Point3D(0d, 1d, 0d),
            U = new Vector3D(1d, 0d, 0d),
            V = new Vector3D(0d, -1d, 0d),
        };

        /// <summary>
        /// Sagittal view (YZ-planes).
        /// </summary>
        public static readonly OrientedRectangle Sagittal = new OrientedRectangle() {
            P = new Point3D(0d, 0d, 0d),
            U = new Vector3D(0d, 1d, 0d),
            V = new Vector3D(0d, 0d, 1d),
        };

        /// <summary>
        /// Sagittal view, flipped vertically (left-right, Y-axis flipped).
        /// </summary>
        public static readonly OrientedRectangle FlippedSagittal = new OrientedRectangle() {
            P = new Point3D(0d, 1d, 0d),
            U = new Vector3D(0d, -1d, 0d),
            V = new Vector3D(0d, 0d, 1d),
        };

        /// <summary>
        /// Coronal view (ZX-plane, Y=0).
        /// </summary>
        public static readonly OrientedRectangle Coronal = new OrientedRectangle() {
            P = new Point3D(0d, 0d, 0d),
            U = new Vector3D(1d, 0d, 0d),
            V = new Vector3D(0d, 0d, 1d),
        };

        /// <summary>
        /// Coronal view, flipped vertically.
        /// </summary>
        public static readonly OrientedRectangle FlippedCoronal = new OrientedRectangle() {
            P = new Point3D(1d, 0d, 0d),
            U = new Vector3D(-1d, 0d, 0d),
            V = new Vector3D(0d, 0d, 1d),
        };

        /// <summary>
        /// Determines whether this instance and another specified object have the same value.
        /// </summary>
        public static bool operator ==(OrientedRectangle a, OrientedRectangle b) {
            return a.Equals(b);
        }

        /// <summary>
        /// Determines whether this instance and another specified object have the same value.
        /// </summary>
        public static bool operator !=(OrientedRectangle a, OrientedRectangle b) {
            return !(a == b);
        }

        /// <summary>
        /// Determines whether this instance and another specified object have the same value.
        /// </summary>
        public bool Equals(OrientedRectangle other) {
            // Exact component comparison with no tolerance: values that differ only by rounding
            // are unequal.
            return P.Equals(other.P) && U.Equals(other.U) && V.Equals(other.V);
        }

        /// <summary>
        /// Determines whether this instance and another specified object have the same value.
        /// </summary>
        public override bool Equals(object obj) {
            // A boxed null or any other type is never equal; only a boxed OrientedRectangle
            // reaches the value comparison.
            if (ReferenceEquals(null, obj))
                return false;
            return obj is OrientedRectangle && Equals((OrientedRectangle)obj);
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        public override int GetHashCode() {
            unchecked {
                var hashCode = P.GetHashCode();
                // The multiply by 397 makes the hash depend on order, so swapping U and V changes
                // it; unchecked lets the product overflow without an exception.
                hashCode = (hashCode * 397) ^ U.GetHashCode();
                hashCode = (hashCode * 397) ^ V.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// Provides the transform (in R|A|S) from a view-aligned frame (so that U and V match X- and Y-axis).
        /// Apply this transform to an image before stacking it with OpenGL.
        /// </summary>
        public Matrix3D GetToWorldTransformation() {
            // The locals shadow the properties so that normalizing them leaves the stored vectors
            // unchanged.
            Point3D P = this.P;
            Vector3D U = this.U;
            Vector3D V = this.V;
            // U and V are normalized so that scaling in the stored vectors never reaches the
            // rotation rows; a zero-length U or V yields NaN components, since Normalize divides
            // by the length.
            U.Normalize();
            V.Normalize();
            // W follows the right-hand rule, so for Axial (U=X, V=Y) it is +Z; for FlippedAxial
            // (V=-Y) it becomes -Z.
            Vector3D W = Vector3D.CrossProduct(U, V);
            W.Normalize();
            // set the first three rows as U, V and W, the cross-product.
            Matrix3D M = new Matrix3D();
            M.M11 = U.X;
            M.M12 = U.Y;
            M.M13 = U.Z;
            M.M21 = V.X;
            M.M22 = V.Y;
            M.M23 = V.Z;
            M.M31 = W.X;
            M.M32 = W.Y;
            M.M33 = W.Z;
            // A new Matrix3D starts as identity, so M44 is already 1 and the offsets stay 0 until
            // T supplies them.
            M.M44 = 1;
            // set the 4th row as the translation
            Matrix3D T = new Matrix3D();
            // T is identity apart from these offsets; for FlippedCoronal, P=(1,0,0) moves the
            // view-aligned origin to X=1.
            T.OffsetX = P.X;
            T.OffsetY = P.Y;
            T.OffsetZ = P.Z;
            // Row-vector convention: M holds the rotation and T only the offset, so M*T rotates a
            // point first and then adds P; reversing the order would rotate P too.
            return Matrix3D.Multiply(M, T);
        }

        /// <summary>
        /// Formats string for log file.
        /// </summary>
        public override string ToString() {
            // Relies on the Point3D and Vector3D ToString output, which uses the current culture.
            return string.Format("OrientedRectangle:(P:{0} U:{1} V:{2})", this.P, this.U, this.V);
        }
    }
}
