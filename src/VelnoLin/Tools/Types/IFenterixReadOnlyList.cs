/*
 * Defines an enumerable read-only list with Count, an Any flag and an indexer. It is covariant in
 * TItem.
 */
using System.Collections.Generic;

namespace VelnoLin.Tools.Types
{
    public interface IFenterixReadOnlyList<out TItem> : IEnumerable<TItem>
    {
        int Count { get; }

        bool Any { get; }

        TItem this[int index] { get; }
    }
}
