using System;
using TruePath.SmallBasics;
using VelnoLin.Tools.Exceptions;

namespace VelnoLin.Tools.Assertions
{

    /// <summary>
    /// Argument checks that throw FenterixInvalidArgumentException, whose messages are formatted from
    /// ExceptionResources using the parameter name.
    /// </summary>
    public class ArgumentAssert
    {

        /// <summary>
        /// Checks that the given value is within the specified range (exclusively).
        /// </summary>
        /// <param name="condition">False if the value is not in the range.</param>
        /// <param name="value">The value being check.</param>
        /// <param name="name">The name of the value being checked</param>
        /// <param name="message">A txt message indicating why the value is out of range</param>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        /// <exception cref="ArgumentException"></exception>
        public static void InRange<T>(bool condition, T value, string name, string message)
        {
            // The caller computes the range test itself and this method only reports the result.
            // The value is carried in the exception for diagnostics.
            if (condition != true)
                throw new FenterixInvalidArgumentException(message, name, value);
        }

        /// <summary>
        /// Checks that the <param name="value"> value is between <param name="min"> and <param name="max"> (inclusive) that the <param name="name"> is dirived from.
        /// </summary>
        /// <param name="min">The lower value of the legal range.</param>
        /// <param name="max">The upper value of the legal range.</param>
        /// <param name="value">The value being check.</param>
        /// <param name="name">The name of the value being checked</param>
        public static void InRange(int min, int max, int value, string name)
        {
            // Both bounds are inclusive. With min 1 and max 10, a value of 1 or 10 passes, 0
            // reports IsLessThan and 11 reports IsGreaterThan.
            if (value < min)
                throw new FenterixInvalidArgumentException(string.Format(VelnoLin.Tools.Properties.ExceptionResources.IsLessThan, name, min), name, value);

            if (value > max)
                throw new FenterixInvalidArgumentException(
                    string.Format(VelnoLin.Tools.Properties.ExceptionResources.IsGreaterThan, name, max), name, value);
        }

        /// <summary>
        /// Checks that the <param name="value"> value is between <param name="min"> and <param name="max"> (inclusive) of the associative int array.
        /// </summary>
        /// <param name="value">The value being checked</param>
        /// <param name="name">The name of the value being checked</param>
        public static void InRangeOfAKey(int value, string name)
        {
            // Keys must be positive: 0 and any negative number fail, and the upper bound can never
            // be exceeded.
            InRange(1, int.MaxValue, value, name);
        }

        /// <summary>
        /// Checks that the given value is not null.
        /// </summary>
        /// <param name="value">The value being checked.</param>
        /// <param name="name">The name of the value being checked.</param>
        public static void NotNull(object value, string name)
        {
            if (value == null)
                throw new FenterixInvalidArgumentException($"{name} must not be null.", name);
        }

        /// <summary>
        /// Checks that a collection holds the expected number of elements.
        /// </summary>
        /// <param name="expectedCount">The number of elements expected.</param>
        /// <param name="count">The number of elements the collection holds.</param>
        /// <param name="name">The name of the collection being checked.</param>
        public static void HasCount(int expectedCount, int count, string name)
        {
            if (count != expectedCount)
                throw new FenterixInvalidArgumentException($"{name} holds {count} elements, {expectedCount} expected.", name, count);
        }

        /// <summary>
        /// Checks that the given Guid is not empty.
        /// </summary>
        /// <param name="value">Guid value to check.</param>
        /// <param name="paramName">Name of the parameter.</param>
        public static void NotEmptyGuid(Guid value, string paramName)
        {
            // Unlike InRange, no value is passed to the exception, because the only failing value
            // is Guid.Empty.
            if (value == Guid.Empty)
                throw new FenterixInvalidArgumentException(string.Format(VelnoLin.Tools.Properties.ExceptionResources.IsEmptyGuid, paramName), paramName);
        }
    }
}
