using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using NHibernate.Impl;
using NHibernate.Linq;
using VelnoLin.Data.Management.Contracts;

namespace VelnoLin.Data.Management.NHibernate;

/// <summary>
/// An IQueryable wrapper
/// </summary>
public class NHibernateAsyncQueryable<TSource> : IAsyncQueryable<TSource>
{
    private readonly IQueryable<TSource> _queryable;

    /// <summary>Initializes a new instance of the <see cref="NHibernateAsyncQueryable{TSource}" /> class.</summary>
    /// <param name="queryable">The queryable.</param>
    public NHibernateAsyncQueryable(IQueryable<TSource> queryable)
    {
        // The wrapped queryable is stored without a null check. A null argument only fails later,
        // when a member of this wrapper is first used.
        _queryable = queryable;
    }

    /// <summary>Gets the expression tree that is associated with the instance of IQueryable.</summary>
    public Expression Expression
    {
        // Expression, ElementType and Provider all forward to the wrapped queryable, so LINQ
        // operators composed on this wrapper are still translated by the NHibernate provider.
        get
        {
            return _queryable.Expression;
        }
    }

    /// <summary>Gets the type of the element(s) that are returned when the expression tree associated with this instance of IQueryable is executed.</summary>
    public Type ElementType
    {
        get
        {
            return _queryable.ElementType;
        }
    }

    /// <summary>Gets the query provider that is associated with this data source.</summary>
    public IQueryProvider Provider
    {
        get
        {
            return _queryable.Provider;
        }
    }

    /// <inheritdoc />
    public IEnumerator<TSource> GetEnumerator()
    {
        return _queryable.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return _queryable.GetEnumerator();
    }

    /// <inheritdoc />
    public Task<List<TSource>> ToListAsync(CancellationToken cancellationToken = default)
    {
        // The NHibernate ToListAsync is called on the inner queryable directly. That method needs
        // an NHibernate provider, which this wrapper exposes but does not supply itself.
        return LinqExtensionMethods.ToListAsync(_queryable, cancellationToken);
    }
}
