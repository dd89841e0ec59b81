using System;
using System.Linq;

namespace VelnoLin.Tools
{
    /// <summary>
    /// Tells whether the selected values of an object still are what they were: <see cref="Freeze"/> takes them
    /// from one instance, <see cref="CompareToFrozen"/> compares another instance with them.
    /// </summary>
    public class Comparer<T>
    {
        private readonly Func<T, object>[] _selectors;
        private object[] _frozenValues;

        /// <param name="selectors">The values to compare, each selected from the instance.</param>
        public Comparer(params Func<T, object>[] selectors)
        {
            _selectors = selectors;
        }

        /// <summary>
        /// Takes the selected values of <paramref name="instance"/> as they are now.
        /// </summary>
        public void Freeze(T instance)
        {
            _frozenValues = _selectors.Select(selector => selector(instance)).ToArray();
        }

        /// <summary>
        /// True when every selected value of <paramref name="instance"/> equals the frozen one.
        /// </summary>
        public bool CompareToFrozen(T instance)
        {

            return _selectors.Select(selector => selector(instance)).SequenceEqual(_frozenValues);
        }
    }
}
