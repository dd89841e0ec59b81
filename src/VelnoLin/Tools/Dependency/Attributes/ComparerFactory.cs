using System.Collections;
using System.Linq;
using System.Reflection;

namespace VelnoLin.Tools.Dependency.Attributes
{
    /// <summary>
    /// Builds comparers that tell whether two objects hold the same values in all their public
    /// properties.
    /// </summary>
    public static class ComparerFactory
    {
        /// <summary>
        /// True when <paramref name="x"/> and <paramref name="y"/> hold the same values.
        /// </summary>
        public delegate bool ComparerDelegate<in T>(T x, T y);

        /// <summary>
        /// A comparer of the public instance properties of <typeparamref name="T"/>: values are compared
        /// with Equals, collections (but strings) item by item; two nulls are equal, a null and an object not.
        /// </summary>
        public static ComparerDelegate<T> BuildComparer<T>()
        {
            var properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(property => property.CanRead && property.GetIndexParameters().Length == 0)
                .ToArray();

            return (x, y) =>
            {
                if (ReferenceEquals(x, y))
                    return true;
                if (x == null || y == null)
                    return false;

                return properties.All(property => ValuesEqual(property.GetValue(x), property.GetValue(y)));
            };
        }

        private static bool ValuesEqual(object x, object y)
        {
            if (x is IEnumerable xItems && y is IEnumerable yItems && !(x is string))
                return Enumerable.SequenceEqual(Enumerable.Cast<object>(xItems), Enumerable.Cast<object>(yItems));

            return Equals(x, y);
        }
    }
}
