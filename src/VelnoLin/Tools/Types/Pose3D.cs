using System;
using System.Windows.Media.Media3D;

namespace VelnoLin.Tools.Types
{
    /// <summary>
    /// A rigid transformation: a rotation by Roll (around the x axis), Pitch (around the y axis) and Yaw
    /// (around the z axis), in radian and applied in this order, followed by the translation (X, Y, Z).
    /// A pose never changes; Equals compares the six values with AlmostEqual. GetHashCode is not overridden.
    /// </summary>
    public sealed class Pose3D
    {
        /// <summary>
        /// No rotation and no translation.
        /// </summary>
        public static readonly Pose3D Neutral = new Pose3D(0, 0, 0, 0, 0, 0);

        /// <param name="roll">in radian</param>
        /// <param name="pitch">in radian</param>
        /// <param name="yaw">in radian</param>
        public Pose3D(double roll, double pitch, double yaw, double x, double y, double z)
        {
            Roll = roll;
            Pitch = pitch;
            Yaw = yaw;
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary> Rotation around the x axis, in radian </summary>
        public double Roll { get; }

        /// <summary> Rotation around the y axis, in radian </summary>
        public double Pitch { get; }

        /// <summary> Rotation around the z axis, in radian </summary>
        public double Yaw { get; }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        /// <summary>
        /// The transformation as a matrix in the row-vector form of <see cref="Matrix3D"/>: a point p becomes p * matrix.
        /// </summary>
        public Matrix3D ToMatrix()
        {
            double cr = Math.Cos(Roll), sr = Math.Sin(Roll);
            double cp = Math.Cos(Pitch), sp = Math.Sin(Pitch);
            double cy = Math.Cos(Yaw), sy = Math.Sin(Yaw);

            // The rotation Rz(yaw) * Ry(pitch) * Rx(roll) for column vectors, transposed for row vectors.
            return new Matrix3D(
                cy * cp, sy * cp, -sp, 0,
                cy * sp * sr - sy * cr, sy * sp * sr + cy * cr, cp * sr, 0,
                cy * sp * cr + sy * sr, sy * sp * cr - cy * sr, cp * cr, 0,
                X, Y, Z, 1);
        }

        /// <summary>
        /// The pose that undoes this one: its rotation is the reverse rotation, its translation moves back.
        /// </summary>
        public Pose3D Inverse()
        {
            var matrix = ToMatrix();
            matrix.Invert();

            // For row vectors the rotation part is R transposed: M12 = R[1,0], M13 = R[2,0], M23 = R[2,1], M33 = R[2,2].
            var pitch = Math.Asin(Math.Max(-1, Math.Min(1, -matrix.M13)));
            var roll = Math.Atan2(matrix.M23, matrix.M33);
            var yaw = Math.Atan2(matrix.M12, matrix.M11);

            return new Pose3D(roll, pitch, yaw, matrix.OffsetX, matrix.OffsetY, matrix.OffsetZ);
        }

        public override bool Equals(object obj)
        {
            return obj is Pose3D other
                   && Roll.AlmostEqual(other.Roll) && Pitch.AlmostEqual(other.Pitch) && Yaw.AlmostEqual(other.Yaw)
                   && X.AlmostEqual(other.X) && Y.AlmostEqual(other.Y) && Z.AlmostEqual(other.Z);
        }
    }
}
