using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace Evvovik.Api.Planning.V4.MediaModelTypes
{
	/// <summary>
	/// Contains pixel level data of a point in a media.
	/// </summary>
	public struct Point3D
	{
		public Point3D(int x, int y, int z) : this()
		{
			X = x;
			Y = y;
			Z = z;
		}

		/// <summary>
		/// Gets the x-position relative to the lower bounds of the associated media.
		/// </summary>
		public int X { get; private set; }

		/// <summary>
		/// Gets the y-position relative to the lower bounds of the associated media.
		/// </summary>
		public int Y { get; private set; }

		/// <summary>
		/// Gets the z-position relative to the lower bounds of the associated media.
		/// </summary>
		public int Z { get; private set; }
	}

	/// <summary>
	/// 3D pose representation with three zeroed position variables.
	/// Representing the pose consisting of roll, pitch and yaw angles.
	/// </summary>
	public sealed class Pose3D
	{
		private readonly VelnoLin.Tools.Types.Pose3D _fenterixPose;

		/// <summary>
		/// The position values default to zero, so a pose given only as angles has its position at
		/// the origin.
		/// </summary>
		public Pose3D(double roll, double pitch, double yaw, double x = 0, double y = 0, double z = 0)
		{
			_fenterixPose = new VelnoLin.Tools.Types.Pose3D(roll, pitch, yaw, x, y, z);
		}

		public double Roll => _fenterixPose.Roll;
		public double Pitch => _fenterixPose.Pitch;
		public double Yaw => _fenterixPose.Yaw;
		public double X => _fenterixPose.X;
		public double Y => _fenterixPose.Y;
		public double Z => _fenterixPose.Z;

		public override bool Equals(object obj)
		{
			// The type check means a derived type never compares equal, although this class is
			// sealed.
			if (obj == null || GetType() != obj.GetType())
			{
				return false;
			}

			var other = (Pose3D)obj;
			// Only the three angles are compared, with tolerance; X, Y and Z are ignored, so poses
			// that differ only in position are equal.
			return Roll.AlmostEqual(other.Roll) && Pitch.AlmostEqual(other.Pitch) && Yaw.AlmostEqual(other.Yaw);
		}
	}
}
