using System;
using System.Collections.Generic;
using System.Linq;
using TruePath.SmallBasics;

namespace VelnoLin.Tools.Assertions
{
    /// <summary>
    /// Fluent checks that throw AssertionException on failure. The collection checks first turn a
    /// null list into AssertionException instead of letting LINQ throw ArgumentNullException, so
    /// callers see a single exception type.
    /// </summary>
    public static class Assert
    {

        /// <summary>
        /// Performs a check that the enumeration contains a specific number of items.
        /// </summary>
        /// <param name="enumerable"></param>
        /// <param name="expectedCount"></param>
        /// <returns></returns>
        /// <exception cref="AssertionException"></exception>
        public static IEnumerable<T> AssertContainsElements<T>(this IEnumerable<T> enumerable, int expectedCount)
        {
            // Must run before Count(), which would otherwise throw ArgumentNullException for a
            // null list.
            AssertListNotNull(enumerable);

            // Count() walks the whole sequence, so a lazy query runs here and again for any caller
            // that enumerates the returned value. An infinite sequence never returns.
            var count = enumerable.Count();
            if (count != expectedCount)
                throw new AssertionException("Element count mismatch. Expected: " + expectedCount + ", was: " + count);
            // The same instance is returned, not a materialized copy, so a chained call
            // re-enumerates the source.
            return enumerable;
        }

        /// <summary>
        /// Performs a check that the enumeration contains a specific number of items.
        /// </summary>
        /// <param name="enumerable"></param>
        /// <param name="expectedCount"></param>
        /// <returns></returns>
        /// <exception cref="AssertionException"></exception>
        public static IEnumerable<T> AssertContainsElements<T>(this IEnumerable<T> enumerable, int expectedCount, string message)
        {
            AssertListNotNull(enumerable);

            // A null or empty message still throws, just with no useful text, because there is no
            // fallback here as there is in AssertIsEmpty.
            if (enumerable.Count() != expectedCount)
                throw new AssertionException(message);

            return enumerable;
        }

        /// <summary>
        /// A null or empty message falls back to the default text.
        /// </summary>
        public static void AssertIsEmpty<T>(this IEnumerable<T> enumerable,
            string message = null)
        {
            AssertListNotNull(enumerable);

            // Count() enumerates everything just to test for emptiness. Any() would stop at the
            // first item, but either way an empty or already-finished sequence passes.
            if (enumerable.Count() > 0)
                throw new AssertionException(string.IsNullOrEmpty(message) ? "The enumeration is not empty." : message);
        }

        public static void AssertIsTrue(this bool booleanValue)
        {
            if (!booleanValue)
                throw new AssertionException("Value expected to be true, but was false.");
        }

        /// <summary>
        /// Performs an assertion that the bool value is true.
        /// </summary>
        public static void AssertIsTrue(this bool booleanValue, string message)
        {
            if (!booleanValue)
                throw new AssertionException(message);
        }

        /// <summary>
        /// Performs an assertion that the bool value is false.
        /// </summary>
        public static void AssertIsFalse(this bool booleanValue)
        {
            if (booleanValue)
                throw new AssertionException("Value expected to be false, but was true.");
        }

        /// <summary>
        /// Performs an assertion that the bool value is false.
        /// </summary>
        public static void AssertIsFalse(this bool booleanValue, string message)
        {
            if (booleanValue)
                throw new AssertionException(message);
        }

        /// <summary>
        /// Performs an assertion that the value given is not null.
        /// </summary>
        /// <exception cref="AssertionException"></exception>
        public static void AssertNotNull(this object instance)
        {
            if (instance == null)
                throw new AssertionException("Value was null.");
        }

        /// <summary>
        /// Performs an assertion that the value given is not null.
        /// </summary>
        /// <exception cref="AssertionException"></exception>
        public static void AssertNotNull(this object instance, string message)
        {
            if (instance == null)
                throw new AssertionException(message);
        }

        /// <summary>
        /// Performs an assertion that the value given is null.
        /// </summary>
        /// <exception cref="AssertionException"></exception>
        public static void AssertNull(this object instance)
        {
            // The failure text embeds instance.ToString(), so a type without an override shows
            // only its type name.
            if (instance != null)
                throw new AssertionException("Value was not null: " + instance);
        }

        /// <summary>
        /// Performs an assertion that the value given is null.
        /// </summary>
        /// <exception cref="AssertionException"></exception>
        public static void AssertNull(this object instance, string message)
        {
            if (instance != null)
                throw new AssertionException(message);
        }

        /// <summary>
        /// Performs an equality assertion on two instances.
        /// </summary>
        /// <exception cref="AssertionException"></exception>
        public static void AssertEquals<T>(this T instance, T other)
        {
            // A null instance throws NullReferenceException rather than AssertionException. A null
            // other is passed to Equals and usually just fails the check.
            if (!instance.Equals(other))
                throw new AssertionException("Values are not equal: " + instance + ", " + other);
        }

        /// <summary>
        /// Performs an equality assertion on two instances.
        /// </summary>
        /// <exception cref="AssertionException"></exception>
        public static void AssertEquals<T>(this T instance, T other, string message)
        {
            if (!instance.Equals(other))
                throw new AssertionException(message);
        }

        /// <summary>
        /// Performs an equality assertion on two double instances.
        /// </summary>
        /// <exception cref="AssertionException"></exception>
        public static void AssertEquals(this double instance, double other, double epsilon, string message)
        {
            // AlmostEqual comes from TruePath.SmallBasics, and how it applies epsilon is defined
            // there.
            if (!instance.AlmostEqual(other, epsilon))
                throw new AssertionException(message);
        }

        /// <summary>
        /// Performs an assertion that the double value is a number.
        /// </summary>
        /// <exception cref="AssertionException"></exception>
        public static void AssertIsNotNaN(this double value)
        {
            if (double.IsNaN(value))
                throw new AssertionException("Value expected to be a number, but was NaN.");
        }

        /// <summary>
        /// Performs an assertion that the two instances are not equal.
        /// </summary>
        /// <exception cref="AssertionException"></exception>
        public static void AssertNotEquals<T>(this T instance, T other)
        {
            // As with AssertEquals, a null instance throws NullReferenceException here.
            if (instance.Equals(other))
                throw new AssertionException("Values are equal: " + instance + ", " + other);
        }

        /// <summary>
        /// Performs an assertion that the two instances are not equal.
        /// </summary>
        /// <exception cref="AssertionException"></exception>
        public static void AssertNotEquals<T>(this T instance, T other, string message)
        {
            if (instance.Equals(other))
                throw new AssertionException(message);
        }

        /// <summary>
        /// Gets the single element in the list that meets the predicate. Throws if there is no match, or if there is more than one match.
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        /// <exception cref="AssertionException"></exception>
        public static T AssertContainsOneElementWith<T>(this IEnumerable<T> instance, Func<T, bool> predicate)
        {
            AssertListNotNull(instance);

            // ToList() materializes every match so that duplicates can be counted. With no match
            // or with two matches the count is not 1 and the check throws.
            var expectedMatchList = instance.Where(predicate).ToList();

            if (expectedMatchList.Count != 1)
                throw new AssertionException($"Exactly one element was expected, but contained {expectedMatchList.Count}");

            // Count is exactly 1 at this point, so First() cannot throw.
            return expectedMatchList.First();
        }

        /// <summary>
        /// Gets the single element in the list that meets the predicate. Throws if there is no match, or if there is more than one match.
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        /// <exception cref="AssertionException"></exception>
        public static T AssertContainsOneElementWith<T>(this IEnumerable<T> instance, Func<T, bool> predicate, string message)
        {
            AssertListNotNull(instance);

            var expectedMatchList = instance.Where(predicate).ToList();

            if (expectedMatchList.Count != 1)
                throw new AssertionException(message);

            return expectedMatchList.First();
        }

        private static void AssertListNotNull<T>(IEnumerable<T> enumerable)
        {
            if (enumerable == null)
                throw new AssertionException("List was null.");
        }

        /// <summary>
        /// The message is cast to string, so passing a non-string message throws
        /// InvalidCastException, but only when the list is null.
        /// </summary>
        private static void AssertListNotNull<T>(IEnumerable<T> enumerable, object message)
        {
            if (enumerable == null)
                throw new AssertionException((string)message);
        }
    }
}
