using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace VelnoLin.Tools.Equality
{
    /// <summary>
    /// Provides equality comparer for reference types with default implementation that
    /// compares references for equality instead of values.
    /// </summary>
    /// <typeparam name="T">Reference type.</typeparam>
    public class ReferenceEqualityComparer<T> : IEqualityComparer<T> where T : class
    {
        /// <summary>
        /// Created lazily on first read of Default and shared per closed generic type; not locked,
        /// so concurrent first reads may each build one, which is harmless since instances hold no
        /// state.
        /// </summary>
        private static IEqualityComparer<T> _defaultComparer;

        /// <summary>
        /// Gets the default <see cref="ReferenceEqualityComparer{T}"/> instance.
        /// </summary>
        public static IEqualityComparer<T> Default => _defaultComparer ?? (_defaultComparer = new ReferenceEqualityComparer<T>());

        /// <inheritdoc />
        public bool Equals(T x, T y)
        {
            // Both operands are typed as the class constraint, so this compares references and
            // never calls an overridden Equals or operator.
            return x == y;
        }

        /// <inheritdoc />
        public int GetHashCode(T obj)
        {
            // Identity hash that ignores any GetHashCode override, matching the reference test in
            // Equals.
            return RuntimeHelpers.GetHashCode(obj);
        }
    }
}
