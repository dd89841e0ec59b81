using System.Collections.Generic;
using VelnoLin.Tools;

namespace Evvovik.Business.Import.Utils
{
	/// <summary>
	/// This EqualityComparer class can be used to compare IIdentifyable objects.
	/// The comparison is based on the objects Guid property.
	/// </summary>
	/// <typeparam name="T">An IIdentifyable type.</typeparam>
	public class GuidEqualityComparer<T> : IEqualityComparer<T> where T : class, IIdentifyable
	{
		/// <summary>
		/// Two nulls are equal and null never equals an object; otherwise only the Guid counts.
		/// </summary>
		public bool Equals(T x, T y)
		{
			if (x == null && y == null)
			{
				return true;
			}

			if (x == null || y == null)
			{
				return false;
			}

			return x.Guid == y.Guid;
		}

		public int GetHashCode(T obj)
		{
			// Null hashes to 0, matching the null handling in Equals.
			return obj == null ? 0 : obj.Guid.GetHashCode();
		}
	}
}
