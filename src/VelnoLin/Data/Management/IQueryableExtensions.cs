using System;
using System.Linq;
using System.Linq.Expressions;

namespace VelnoLin.Data.Management;

/// <summary>Extensions for IQueryable.</summary>
public static class IQueryableExtensions
{
    /// <summary>Returns a value that contains the single, specific value of an IQueryable sequence that satisfies a condition, or a default value if no such value is found.</summary>
    /// <typeparam name="TSource">The type of the elements of the source.</typeparam>
    /// <typeparam name="TTarget">The type of the transformation type.</typeparam>
    /// <param name="source">An System.Linq.IQueryable`1 that contains the elements to be selected.</param>
    /// <param name="predicate">A function to test each element for a condition.</param>
    /// <param name="selector">The selector.</param>
    public static TTarget? SingleOrDefault<TSource, TTarget>(this IQueryable<TSource> source, 
                                                              Expression<Func<TSource, bool>> predicate, 
                                                              Expression<Func<TSource, TTarget>> selector)
        => source.Where(predicate).Select(selector).SingleOrDefault();
}
