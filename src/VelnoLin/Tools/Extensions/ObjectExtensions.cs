using System;

namespace VelnoLin.Tools.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Hands the value on to the given conversion and returns its result, so that a result can be converted at the
        /// end of a call chain.
        /// </summary>
        public static TResult To<TSource, TResult>(this TSource value, Func<TSource, TResult> convert)
        {
            return convert(value);
        }
    }
}
