using VelnoLin.Tools.Types;

namespace Evvovik.Api.Planning.V3.MediaModelTypes
{
    /// <summary>
    /// Orientation only; the wrapped pose is built with zero translation.
    /// </summary>
    public sealed class Pose3D
    {
        private readonly global::VelnoLin.Tools.Types.Pose3D _fenterixPose;

        /// <param name="roll">in radian</param>
        /// <param name="pitch">in radian</param>
        /// <param name="yaw">in radian</param>
        public Pose3D(double roll, double pitch, double yaw)
        {
            _fenterixPose = new global::VelnoLin.Tools.Types.Pose3D(roll, pitch, yaw, 0, 0, 0);
        }

        /// <summary>
        ///  Rotation around x-Axis
        /// </summary>
        public double Roll => _fenterixPose.Roll;

        /// <summary>
        /// Rotation around y-Axis
        /// </summary>
        public double Pitch => _fenterixPose.Pitch;

        /// <summary>
        /// Rotation around z-Axis
        /// </summary>
        public double Yaw => _fenterixPose.Yaw;

        /// <summary>
        /// Compares with tolerance through AlmostEqual; GetHashCode is not overridden.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }
            var that = (Pose3D)obj;
            return Roll.AlmostEqual(that.Roll) &&
                   Pitch.AlmostEqual(that.Pitch) &&
                   Yaw.AlmostEqual(that.Yaw);
        }
    }
}
