using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using NHibernate.Linq;
using VelnoLin.Data.Dto.Base;

namespace VelnoLin.Data.Management;

/// <summary>
/// Provides extension methods for asynchronous operations on IQueryable.
/// </summary>
public static class IQueryableAsyncExtensions
{
    /// <summary>
    /// Asynchronously determines whether any elements pass a condition.
    /// </summary>
    /// <typeparam name="TSource">The type of the elements of the source sequence.</typeparam>
    /// <param name="source">The source sequence.</param>
    /// <param name="cancellationToken">A cancellation token. The default value is CancellationToken.None.</param>
    /// <returns>
    /// A System.Threading.Tasks.Task`1 that represents the asynchronous operation. 
    /// The task result contains true if any elements pass the condition; otherwise, false.
    /// </returns>
    /// <exception cref="ObjectDisposedException">The exception that is thrown if the System.Threading.CancellationTokenSource has been disposed.</exception>
    /// <remarks>
    /// This implementation uses the base implementation of AnyAsync in order to perform a load operation on a single element.
    /// </remarks>
    public static Task<bool> AnyAsync<TSource>(this IQueryable<TSource> source, CancellationToken cancellationToken = default) 
        => InternalAnyAsync(source, cancellationToken);

    /// <summary>
    /// Asynchronously determines whether any elements pass a condition.
    /// </summary>
    /// <typeparam name="TSource">The type of the elements of the source sequence.</typeparam>
    /// <param name="source">The source sequence.</param>
    /// <param name="predicate">The predicate that will be tested.</param>
    /// <param name="cancellationToken">A cancellation token. The default value is CancellationToken.None.</param>
    /// <returns>
    /// A System.Threading.Tasks.Task`1 that represents the asynchronous operation. 
    /// The task result contains true if any elements pass the condition; otherwise, false.
    /// </returns>
    /// <exception cref="ObjectDisposedException">The exception that is thrown if the System.Threading.CancellationTokenSource has been disposed.</exception>
    /// <remarks>
    /// This implementation uses the base implementation of AnyAsync in order to perform a load operation on a single element.
    /// </remarks>
    public static Task<bool> AnyAsync<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, bool>> predicate, CancellationToken cancellationToken = default) 
        => InternalAnyAsync(source.Where(predicate), cancellationToken);

    /// <summary>
    /// Asynchronously returns the number of elements in a sequence.
    /// </summary>
    /// <typeparam name="TSource">The type of the elements of source.</typeparam>
    /// <param name="source">An System.Linq.IQueryable`1 that contains the elements to be counted.</param>
    /// <param name="cancellationToken">A cancellation token. The default value is CancellationToken.None.</param>
    /// <returns>A Task that represents the asynchronous operation.</returns>
    public static Task<int> CountAsync<TSource>(this IQueryable<TSource> source, CancellationToken cancellationToken = default)
        => LinqExtensionMethods.CountAsync(source, cancellationToken);

    /// <summary>
    /// Asynchronously returns a number that represents how many elements in the specified sequence satisfy a condition.
    /// </summary>
    /// <typeparam name="TSource">The type of the elements of source.</typeparam>
    /// <param name="source">An System.Linq.IQueryable`1 that contains the elements to be counted.</param>
    /// <param name="predicate">A function to test each element for a condition.</param>
    /// <param name="cancellationToken">A cancellation token. The default value is CancellationToken.None.</param>
    /// <returns>A Task that represents the asynchronous operation.</returns>
    public static Task<int> CountAsync<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, bool>> predicate, CancellationToken cancellationToken = default) 
        => LinqExtensionMethods.CountAsync(source, predicate, cancellationToken);

    /// <summary>
    /// Asynchronously returns a value that contains the single, specific value of an IQueryable sequence, or a default value if no such elements are found.
    /// </summary>
    /// <typeparam name="TSource">The type of the elements of source.</typeparam>
    /// <param name="source">An System.Linq.IQueryable`1 that contains the elements to be selected.</param>
    /// <param name="cancellationToken">A cancellation token. The default value is CancellationToken.None.</param>
    /// <returns>A Task that represents the asynchronous operation.</returns>
    public static Task<TSource> SingleOrDefaultAsync<TSource>(this IQueryable<TSource> source, CancellationToken cancellationToken = default) 
        => LinqExtensionMethods.SingleOrDefaultAsync(source, cancellationToken);

    /// <summary>
    /// Asynchronously returns a value that contains the single, specific value of an IQueryable sequence that satisfies a condition, or a default value if no such value is found.
    /// </summary>
    /// <typeparam name="TSource">The type of the elements of source.</typeparam>
    /// <param name="source">An System.Linq.IQueryable`1 that contains the elements to be selected.</param>
    /// <param name="predicate">A function to test each element for a condition.</param>
    /// <param name="cancellationToken">A cancellation token. The default value is CancellationToken.None.</param>
    /// <returns>A Task that represents the asynchronous operation.</returns>
    public static Task<TSource> SingleOrDefaultAsync<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, bool>> predicate, CancellationToken cancellationToken = default) 
        => LinqExtensionMethods.SingleOrDefaultAsync(source, predicate, cancellationToken);

    /// <summary>
    /// Asynchronously filters values and then returns a value that contains the single, specific value of an IQueryable sequence that satisfies a condition, or a default value if no such value is found.
    /// </summary>
    /// <typeparam name="TSource">The type of the elements of source.</typeparam>
    /// <param name="source">An System.Linq.IQueryable`1 that contains the elements to be selected.</param>
    /// <param name="predicate">A function to test each element for a condition.</param>
    /// <param name="selector">The selector used to transform the values.</param>
    /// <param name="cancellationToken">A cancellation token. The default value is CancellationToken.None.</param>
    /// <returns>A Task that represents the asynchronous operation.</returns>
    public static Task<TTarget> SingleOrDefaultAsync<TSource, TTarget>(this IQueryable<TSource> source, Expression<Func<TSource, bool>> predicate, Expression<Func<TSource, TTarget>> selector, CancellationToken cancellationToken = default) 
        => source.Where(predicate).Select(selector).SingleOrDefaultAsync(cancellationToken);

    /// <summary>
    /// Asynchronously returns the first element of a sequence, or a default value if the sequence contains no elements.
    /// </summary>
    /// <typeparam name="TSource">The type of the elements of source.</typeparam>
    /// <param name="source">An System.Linq.IQueryable`1 that contains the elements to be selected.</param>
    /// <param name="cancellationToken">A cancellation token. The default value is CancellationToken.None.</param>
    /// <returns>A Task that represents the asynchronous operation.</returns>
    public static Task<TSource> FirstOrDefaultAsync<TSource>(this IQueryable<TSource> source, CancellationToken cancellationToken = default) 
        => LinqExtensionMethods.FirstOrDefaultAsync(source, cancellationToken);

    /// <summary>
    /// Asynchronously filters values and then returns the first element of a sequence, or a default value if the sequence contains no elements.
    /// </summary>
    /// <typeparam name="TSource">The type of the elements of source.</typeparam>
    /// <param name="source">An System.Linq.IQueryable`1 that contains the elements to be selected.</param>
    /// <param name="selector">The selector used to transform the values.</param>
    /// <param name="cancellationToken">A cancellation token. The default value is CancellationToken.None.</param>
    /// <returns>A Task that represents the asynchronous operation.</returns>
    public static Task<TTarget> FirstOrDefaultAsync<TSource, TTarget>(this IQueryable<TSource> source, Expression<Func<TSource, TTarget>> selector, CancellationToken cancellationToken = default) 
        => source.Select(selector).FirstOrDefaultAsync(cancellationToken);

    /// <summary>
    /// Asynchronously returns the first element of a sequence that satisfies a specified condition, or a default value if the sequence contains no elements.
    /// </summary>
    /// <typeparam name="TSource">The type of the elements of source.</typeparam>
    /// <param name="source">An System.Linq.IQueryable`1 that contains the elements to be selected.</param>
    /// <param name="predicate">A function to test each element for a condition.</param>
    /// <param name="cancellationToken">A cancellation token. The default value is CancellationToken.None.</param>
    /// <returns>A Task that represents the asynchronous operation.</returns>
    public static Task<TSource> FirstOrDefaultAsync<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, bool>> predicate, CancellationToken cancellationToken = default) 
        => LinqExtensionMethods.FirstOrDefaultAsync(source, predicate, cancellationToken);

    /// <summary>
    /// Asynchronously Creates a List from an IQueryable by enumerating it asynchronously.
    /// </summary>
    /// <typeparam name="TSource">The type of the elements of source.</typeparam>
    /// <param name="source">An System.Linq.IQueryable`1 to create a list from.</param>
    /// <param name="cancellationToken">A cancellation token. The default value is CancellationToken.None.</param>
    /// <returns>A Task that represents the asynchronous operation.</returns>
    public static Task<List<TSource>> ToListAsync<TSource>(this IQueryable<TSource> source, CancellationToken cancellationToken = default) 
        => LinqExtensionMethods.ToListAsync(source, cancellationToken);

    /// <summary>
    /// Transforms one Task into another using a transform function on it's completed result.
    /// </summary>
    /// <typeparam name="TSource">The incoming Task completion type.</typeparam>
    /// <typeparam name="TTarget">The outgoing Task completion type.</typeparam>
    /// <param name="sourceFuture">The incoming Task to transform completion for.</param>
    /// <param name="transformFunc">The transformation function.</param>
    /// <returns>A new Task that completes after the incoming Task completes and the completion has been transformed.</returns>
    public static async Task<TTarget> TransformAsync<TSource, TTarget>(this Task<TSource> sourceFuture, Func<TSource, TTarget> transformFunc)
    {
        // Awaiting here means a faulted or cancelled sourceFuture rethrows its exception, and
        // transformFunc is never called in that case.
        var source = await sourceFuture;
        // transformFunc runs after the await, outside any query. An exception it throws faults the
        // returned task instead of propagating synchronously to the caller.
        return transformFunc(source);
    }

    /// <summary>
    /// Performs a pseudo-async use of a queryable and acknowledges that we should initial a true async spot check for
    /// potential DTOs.
    /// </summary>
    /// <remarks>
    /// This was necessary when an aggregate extension method occurred on a key mapped via properties to a DTO.
    /// </remarks>
    /// <typeparam name="TSource">The incoming IQueryable type.</typeparam>
    /// <param name="source">The pseudo-async queryable.</param>
    /// <param name="cancellationToken">THe cancellation token.</param>
    /// <returns>A Task boolean; boolean meaning is based on context of execution.</returns>
    private static Task<bool> InternalAnyAsync<TSource>(IQueryable<TSource> source, CancellationToken cancellationToken)
    {
        // When the element type is a DtoBase subtype, the query is projected to its Key before the
        // existence check, so the provider tests a single key column instead of loading a whole
        // mapped entity. IQueryable is covariant, so this branch matches any DtoBase-derived
        // TSource, not only DtoBase itself.
        if (source is IQueryable<DtoBase> dtoSource)
        {
            // Projecting to Key does not change the answer, since a row exists in the projection
            // exactly when it exists in the source. It only narrows what the provider has to
            // translate and fetch.
            return LinqExtensionMethods.AnyAsync(dtoSource.Select(entity => entity.Key), cancellationToken);
        }

        // Element types that do not derive from DtoBase go straight to the NHibernate AnyAsync
        // with no projection, so both public AnyAsync overloads behave the same for them.
        return LinqExtensionMethods.AnyAsync(source, cancellationToken);
    }
}
