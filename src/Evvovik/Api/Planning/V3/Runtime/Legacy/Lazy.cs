/*
 * Creates a lazy sequence that runs its factory on first access and keeps the result as a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Api.Planning.V3.Runtime.Legacy
{
    internal static class Lazy
    {
        public static System.Lazy<IEnumerable<T>> Create<T>(Func<IEnumerable<T>> ctor)
        {
            return new System.Lazy<IEnumerable<T>>(() => ctor().ToList());
        }
    }
}
