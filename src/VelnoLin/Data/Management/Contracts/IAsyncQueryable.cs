/*
 * Extends IQueryable so a query can be turned into a list asynchronously, with an optional
 * cancellation token.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Data.Management.Contracts
{
        public interface IAsyncQueryable<TSource> : IQueryable<TSource>
        {
                Task<List<TSource>> ToListAsync(CancellationToken cancellationToken = default);
        }
}
