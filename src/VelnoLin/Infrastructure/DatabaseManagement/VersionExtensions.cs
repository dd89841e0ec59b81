using System;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
	/// <summary>
	/// Extension methods for versions;
	/// </summary>
	public static class VersionExtensions
	{
		/// <summary>
		/// Determines whether a version is between two other versions.
		/// </summary>
		public static bool Between(this Version version, Version vStart, Version vEnd) =>
			(version >= vStart) && (version <= vEnd);
	}
}
