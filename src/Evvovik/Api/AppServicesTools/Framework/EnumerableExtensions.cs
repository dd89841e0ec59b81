using System;
using System.Collections.Generic;

namespace Evvovik.Api.AppServicesTools.Framework
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Projects each item like Select, but an item whose selector throws is left out, so one
        /// unreadable file does not stop the others from being read.
        /// </summary>
        public static IEnumerable<TResult> SelectSafe<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector)
        {
            foreach (var item in source)
            {
                TResult result;

                try
                {
                    result = selector(item);
                }
                catch (Exception)
                {
                    continue;
                }

                yield return result;
            }
        }
    }
}
