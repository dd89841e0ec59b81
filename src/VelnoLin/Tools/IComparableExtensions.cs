using VelnoLin.Tools.Exceptions;
using System;

/// <summary>
/// Comparable Operators Extensions
/// </summary>
public static class IComparableExtensions
{
	/// <summary>
	/// Performs limiting for given value between minimum and maximum<br/>
	/// If given value is between limits it will be returned<br/>
	/// Otherwise it will return most closer limit<br/>
	/// Useful for all cases where values should be limited for some reason
	/// Example: Slider
	/// </summary>
	/// <typeparam name="T">Comparable type</typeparam>
	public static T Clamp<T>(this T value, T minimum, T maximum)
		where T : IComparable<T>
	{
		// Limits are validated before the value, so an inverted range throws even when the value
		// would fit either bound.
		if (minimum.CompareTo(maximum) > 0)
		{
			throw new FenterixInvalidArgumentException("Minimum value for clamp must be less or equal to maximum value");
		}
		if (minimum.CompareTo(value) > 0)
		{
			return minimum;
		}
		if (maximum.CompareTo(value) < 0)
		{
			return maximum;
		}
		return value;
	}

	public static TV CompareToGiven<TC, TV>(this TC instance, TC compareTo, TV giveIfSortedBefore, TV giveIfOnSamePosition, TV giveIfSortedAfter)
		where TC : IComparable<TC>
	{
		// Math.Sign folds any CompareTo result to -1, 0 or 1; without it a comparer returning e.g.
		// 5 would fall to the default arm only by luck.
		return Math.Sign(instance.CompareTo(compareTo)) switch
		{
			-1 => giveIfSortedBefore,
			0 => giveIfOnSamePosition,
			_ => giveIfSortedAfter,//1
		};
	}
}
