/*
 * Provides fluent assertion helpers for integration tests as extension methods on sequences,
 * booleans, objects and doubles. A failed check throws AssertionException, and a passing check
 * returns quietly or hands back the checked sequence so further calls can be chained. Sequence
 * checks first reject null through AssertListNotNull, then count or filter. Every overload that
 * takes a message shows only the caller's text in place of the built-in one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Tools.IntegrationTesting
{
    public static class Assert
    {
        #region Collection extensions

        /// <summary>
        /// Count() enumerates the whole sequence, and any later use of the returned value
        /// enumerates a lazy sequence again. With three elements and expectedCount 2, it throws
        /// "Element count mismatch. Expected: 2, was: 3".
        /// </summary>
        public static IEnumerable<T> AssertContainsElements<T>(this IEnumerable<T> enumerable, int expectedCount)
        {
            AssertListNotNull(enumerable);

            int count = enumerable.Count();
            if (count != expectedCount)
                throw new AssertionException(string.Format("Element count mismatch. Expected: {0}, was: {1}", expectedCount, count));

            return enumerable;
        }

        /// <summary>
        /// Applies the same count check, but the exception shows only the caller's message, without
        /// the two counts.
        /// </summary>
        public static IEnumerable<T> AssertContainsElements<T>(this IEnumerable<T> enumerable, int expectedCount, string message)
        {
            AssertListNotNull(enumerable);

            if (enumerable.Count() != expectedCount)
                throw new AssertionException(message);

            return enumerable;
        }

        /// <summary>
        /// Fails on any element at all; a null or empty message falls back to the default text.
        /// </summary>
        public static void AssertIsEmpty<T>(this IEnumerable<T> enumerable, string message = null)
        {
            AssertListNotNull(enumerable);
            if (enumerable.Count() > 0)
            {
                if (!string.IsNullOrEmpty(message))
                {
                    throw new AssertionException(message);
                }

                throw new AssertionException("The enumeration is not empty.");
            }
        }

        #endregion

        #region Boolean extensions

        /// <summary>
        /// Works as an extension on bool, so a condition can be checked inline, as in (x &gt;
        /// 0).AssertIsTrue().
        /// </summary>
        public static void AssertIsTrue(this bool booleanValue)
        {
            if (!booleanValue)
            {
                throw new AssertionException("Value expected to be true, but was false.");
            }
        }

        public static void AssertIsTrue(this bool booleanValue, string message)
        {
            if (!booleanValue)
            {
                throw new AssertionException(message);
            }
        }

        public static void AssertIsFalse(this bool booleanValue)
        {
            if (booleanValue)
            {
                throw new AssertionException("Value expected to be false, but was true.");
            }
        }

        public static void AssertIsFalse(this bool booleanValue, string message)
        {
            if (booleanValue)
            {
                throw new AssertionException(message);
            }
        }

        #endregion

        #region Object extensions

        /// <summary>
        /// The parameter is object, so a non-nullable value type is boxed and never fails; only
        /// null references and empty nullables do.
        /// </summary>
        public static void AssertNotNull(this object instance)
        {
            if (instance == null)
            {
                throw new AssertionException("Value was null.");
            }
        }

        public static void AssertNotNull(this object instance, string message)
        {
            if (instance == null)
            {
                throw new AssertionException(message);
            }
        }

        public static void AssertNull(this object instance)
        {
            if (instance != null)
            {
                // The message includes the instance's ToString result.
                throw new AssertionException(string.Format("Value was not null: {0}", instance));
            }
        }

        public static void AssertNull(this object instance, string message)
        {
            if (instance != null)
            {
                throw new AssertionException(message);
            }
        }

        /// <summary>
        /// Uses the instance's own Equals. When T is a reference type and instance is null, a
        /// NullReferenceException is thrown instead of AssertionException.
        /// </summary>
        public static void AssertEquals<T>(this T instance, T other)
        {
            if (!instance.Equals(other))
            {
                throw new AssertionException(String.Format("Values are not equal: {0}, {1}", instance, other));
            }
        }

        public static void AssertEquals<T>(this T instance, T other, string message)
        {
            if (!instance.Equals(other))
            {
                throw new AssertionException(message);
            }
        }

        /// <summary>
        /// The tolerance check goes through AlmostEqual with epsilon passed unchanged; this form
        /// has only a message overload.
        /// </summary>
        public static void AssertEquals(this double instance, double other, double epsilon, string message)
        {
            if (!instance.AlmostEqual(other, epsilon))
            {
                throw new AssertionException(message);
            }
        }

        /// <summary>
        /// Follows the same Equals rules as AssertEquals, with the outcome reversed.
        /// </summary>
        public static void AssertNotEquals<T>(this T instance, T other)
        {
            if (instance.Equals(other))
            {
                throw new AssertionException(String.Format("Values are equal: {0}, {1}", instance, other));
            }
        }

        public static void AssertNotEquals<T>(this T instance, T other, string message)
        {
            if (instance.Equals(other))
            {
                throw new AssertionException(message);
            }
        }

        #endregion

        #region Linq extensions

        /// <summary>
        /// Asserts that the enumerable contains exactly one element with the given constraint.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="instance"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public static T AssertContainsOneElementWith<T>(this IEnumerable<T> instance, Func<T, bool> predicate)
        {
            // The predicate runs once per element, and the matches are kept in a list. Zero
            // matches fail, and so do two or more: with two matches it throws "Exactly one element
            // was expected, but contained 2". On success, the single match is returned.
            AssertListNotNull(instance);
            List<T> elementsWithConstraint = instance.Where(predicate).ToList();
            if (elementsWithConstraint.Count != 1)
            {
                throw new AssertionException(String.Format("Exactly one element was expected, but contained {0}", elementsWithConstraint.Count));
            }
            return elementsWithConstraint.First();
        }

        /// <summary>
        /// Asserts that the enumerable contains exactly one element with the given constraint.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="instance"></param>
        /// <param name="predicate"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public static T AssertContainsOneElementWith<T>(this IEnumerable<T> instance, Func<T, bool> predicate, string message)
        {
            // Applies the same exactly-one rule, with the caller's message in place of the count
            // text.
            AssertListNotNull(instance);
            List<T> elementsWithConstraint = instance.Where(predicate).ToList();
            if (elementsWithConstraint.Count != 1)
            {
                throw new AssertionException(message);
            }
            return elementsWithConstraint.First();
        }

        #endregion

        #region Helper functions

        /// <summary>
        /// Checks for null before any Linq call, so a null sequence gives AssertionException rather
        /// than ArgumentNullException.
        /// </summary>
        private static void AssertListNotNull<T>(IEnumerable<T> enumerable)
        {
            if (enumerable == null)
                throw new AssertionException("List was null.");
        }

        private static void AssertListNotNull<T>(IEnumerable<T> enumerable, string message)
        {
            if (enumerable == null)
                throw new AssertionException(message);
        }

        #endregion
    }

    /// <summary>
    /// The exception type thrown by every failing check in this class; it carries only a message.
    /// </summary>
    public class AssertionException : Exception
    {
        public AssertionException(string message) : base(message) { }
    }
}
