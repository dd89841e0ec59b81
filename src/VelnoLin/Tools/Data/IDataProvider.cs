/*
 * Declares asynchronous, cancellable access to a list of items. Callers can read a page by offset
 * and count, get the total count, find an item's index, or fetch an item by index or by Guid.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Tools.Data
{
    public interface IDataProvider<T>
    {
        /// <summary>
        /// The offset and count select one page; for example, offset 20 with count 10 asks for the
        /// items after the first twenty.
        /// </summary>
        Task<IEnumerable<T>> GetRangeAsync(int offset, int count, CancellationToken cancellationToken = default);

        Task<int> GetCountAsync(CancellationToken cancellationToken = default);

        Task<int> GetIndexOfItemAsync(T item, CancellationToken cancellationToken = default);

        Task<T> GetItemByIndexAsync(int index, CancellationToken cancellationToken = default);

        Task<T> GetItemByGuidAsync(Guid guid, CancellationToken cancellationToken = default);
    }
}
