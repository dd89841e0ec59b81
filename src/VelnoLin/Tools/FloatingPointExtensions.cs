using System;

public static class FloatingPointExtensions
{
	/// <summary>
	/// This value defines how close do <see cref="Double"/> values needs to be in order to be considered to be almost same.
	/// It defaults to 1e-15. We can definetly play with this value in the future if needed.
	/// </summary>
	private const double epsilon = 1e-15;

	/// <summary>
	/// This extension method allows you to compare <see cref="Double"/> values and declare that they are equal if they are almost same. 
	/// This based on the following weak about Floating-Point arithmetic:
	/// https://docs.microsoft.com/en-us/dotnet/standard/floating-point-arithmetic
	/// </summary>
	/// <param name="value"> The first value to compare. </param>
	/// <param name="toCompare"> The second value to compare. </param>
	/// <returns> Returns true if the absolut difference is less or equal to <see cref="epsilon"/> </returns>
	public static bool AlmostEqual(this double value, double toCompare)
	{
		// Infinities are handled first, because infinity minus infinity is NaN and the tolerance
		// would be infinite. Same-signed infinities are equal.
		if (double.IsInfinity(value))
		{
			if (double.IsPositiveInfinity(value))
			{
				return double.IsPositiveInfinity(toCompare);
			}
			else
			{
				return double.IsNegativeInfinity(toCompare);
			}
		}

		if (double.IsInfinity(toCompare))
		{
			if (double.IsPositiveInfinity(toCompare))
			{
				return double.IsPositiveInfinity(value);
			}
			else
			{
				return double.IsNegativeInfinity(value);
			}
		}

		// The tolerance is relative to the larger magnitude: at 1e6 it is 1e-9. Only an exact zero
		// equals zero, since comparing 0 with 1e-300 gives a tolerance of 1e-315. A NaN on either
		// side makes the result false, even NaN against NaN.
		var relativeTolerance = epsilon *
			Math.Max(Math.Abs(value), Math.Abs(toCompare));

		return Math.Abs(value - toCompare) <= relativeTolerance;
	}

	/// <summary>
	/// Returns a value indicating whether this <see cref="Double"/> value and the given <see cref="Nullable{T}"/> value are equal to a specified epsilon.
	/// </summary>
	/// <param name="value">A double precision floating-point number to compare.</param>
	/// <param name="toCompare">
	/// A <see cref="Nullable{T}"/> value to be considered to this <see cref="Double"/> value.
	/// If a value is nonNull the value given will be compared to the value contained within the <see cref="Nullable{T}"/> value.
	/// A null valid of <value cref="Nullable{T}"/> is considered to be less than any instance of <see cref="Double"/>, i.e. no matches.
	///	If both <paramref name="value"/> and given <see cref="Nullable{T}"/> <paramref name="toCompare"/> value are null they are considered to be the equal.
	/// </param>
	/// <returns>True if the current <see cref="Double"/> value and the given <paramref name="toCompare"/> <see cref="Nullable{T}"/> value are equal to a certain <see cref="epsilon"/>; otherwise, false.</returns>
	public static bool AlmostEqual(this double? value, double? toCompare)
	{
		// Two nulls count as equal.
		if (value is null && toCompare is null)
		{
			return true;
		}

		// Exactly one null never matches.
		if ((value is null && toCompare is not null) || (value is not null && toCompare is null))
		{
			return false;
		}

		return value!.Value.AlmostEqual(toCompare!.Value);
	}

	/// <summary>
	/// This extension method allows you to compare <see cref="Double"/> values and declare that they are equal if they are almost same. 
	/// This based on the following weak about Floating-Point arithmetic:
	/// https://docs.microsoft.com/en-us/dotnet/standard/floating-point-arithmetic
	/// </summary>
	/// <param name="value"> The first value to compare. </param>
	/// <param name="toCompare"> The second value to compare. </param>
	/// <param name="epsilon"> The precision to compare the to values to </param>
	/// <returns> Returns true if the absolut difference is less or equal to <see cref="epsilon"/> </returns>
	public static bool AlmostEqual(this double value, double toCompare, double epsilon)
	{
		if (double.IsInfinity(value))
		{
			if (double.IsPositiveInfinity(value))
			{
				return double.IsPositiveInfinity(toCompare);
			}
			else
			{
				return double.IsNegativeInfinity(toCompare);
			}
		}

		if (double.IsInfinity(toCompare))
		{
			if (double.IsPositiveInfinity(toCompare))
			{
				return double.IsPositiveInfinity(value);
			}
			else
			{
				return double.IsNegativeInfinity(value);
			}
		}

		// This overload uses an absolute tolerance, unlike the relative one above: with epsilon
		// 0.01, 1000.0 and 1000.005 are equal.
		return Math.Abs(value - toCompare) <= epsilon;
	}

	/// <summary>
	/// This extension method allows you to compare <see cref="System.Windows.Vector"/> components and declare that they are equal if their components are almost same. 
	/// This based on the following weak about Floating-Point arithmetic:
	/// https://docs.microsoft.com/en-us/dotnet/standard/floating-point-arithmetic
	/// </summary>
	/// <param name="value"> The first value to compare. </param>
	/// <param name="toCompare"> The second value to compare. </param>
	/// <param name="epsilon"> The precision to compare the to values to </param>
	/// <returns> Returns true if the absolut difference is less or equal to <see cref="epsilon"/> </returns>
	public static bool AlmostEqual(this System.Windows.Vector value, System.Windows.Vector toCompare, double epsilon)
	{
		// Each component is tested on its own against epsilon; this is not a distance check.
		if (AlmostEqual(value.X, toCompare.X, epsilon))
		{
			return AlmostEqual(value.Y, toCompare.Y, epsilon);
		}

		return false;
	}

	/// <summary>
	/// This extension method allows you to compare <see cref="Double"/> value to <see cref="float"/> values and declare that they are equal if they are almost same. 
	/// </summary>
	/// <param name="value"> The first value to compare. </param>
	/// <param name="toCompare"> The second value to compare. </param>
	/// <returns> Returns true if the absolut difference is less or equal to <see cref="epsilon"/> </returns>
	public static bool AlmostEqual(this double value, float toCompare)
	{
		// The double is compared at float precision: widening the float would keep its rounding
		// (0.1f is 0.100000001490116), far beyond the relative 1e-15 tolerance from the double 0.1.
		return AlmostEqual((float)value, toCompare);
	}

	/// <summary>
	/// This extension method allows you to compare <see cref="Double"/> value to <see cref="float"/> values and declare that they are equal if they are almost same. 
	/// </summary>
	/// <param name="value"> The first value to compare. </param>
	/// <param name="toCompare"> The second value to compare. </param>
	/// <returns> Returns true if the absolut difference is less or equal to <see cref="epsilon"/> </returns>
	public static bool AlmostEqual(this float value, double toCompare)
	{
		return AlmostEqual(value, (float)toCompare);
	}

	/// <summary>
	/// This extension method allows you to compare <see cref="Double"/> value to <see cref="float"/> values and declare that they are equal if they are almost same. 
	/// </summary>
	/// <param name="value"> The first value to compare. </param>
	/// <param name="toCompare"> The second value to compare. </param>
	/// <returns> Returns true if the absolut difference is less or equal to <see cref="epsilon"/> </returns>
	public static bool AlmostEqual(this float value, float toCompare)
	{
		// Two floats with the same float value compare equal here, since both widen to the same
		// double.
		return AlmostEqual((double)value, (double)toCompare);
	}

	/// <summary>
	/// Converts an angle in radians to degrees, e.g. π/2 to 90.
	/// </summary>
	public static double ToDegrees(this double radians)
	{
		return radians * 180.0 / Math.PI;
	}

	/// <summary>
	/// Converts an angle in degrees to radians, e.g. 90 to π/2.
	/// </summary>
	public static double ToRadians(this double degrees)
	{
		return degrees * Math.PI / 180.0;
	}

	/// <summary>
	/// True for NaN and for positive or negative infinity, the values that no size or position can take.
	/// </summary>
	public static bool IsNaNOrInfinity(this double value)
	{
		return double.IsNaN(value) || double.IsInfinity(value);
	}
}
