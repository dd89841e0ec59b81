/*
 * Helpers that align a view-model collection with its source. SynchronizeWith uses a match
 * predicate to split items into those to remove, create and keep, and OrderByExample moves items
 * so their order follows an example list.
 */
namespace Evvovik.SettingsExplorer.Client
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    internal static class Extensions
    {
        public static void SynchronizeWith<T1, T2>(this IReadOnlyCollection<T1> that, IReadOnlyCollection<T2> source,
            Func<T1, T2, bool> match, out IReadOnlyCollection<T1> toRemove, out IReadOnlyCollection<T2> toCreate, out IReadOnlyCollection<T1> toUpdate)
        {
            toRemove = that.Where(it => !source.Any(it2 => match(it, it2))).ToList();
            toCreate = source.Where(it => !that.Any(it2 => match(it2, it))).ToList();
            toUpdate = that.Where(it => source.Any(it2 => match(it, it2))).ToList();
        }

        public static void OrderByExample<T1, T2>(this ObservableCollection<T1> that, IReadOnlyList<T2> example, Func<T1, T2, bool> match)
        {
            for (var i = 0; i < example.Count; i++)
            {
                // Single throws when no item, or more than one item, matches example[i]. Items
                // that match no example entry end up after the first example.Count positions.
                var predicate = that.Single(it => match(it, example[i]));
                var oldIndex = that.IndexOf(predicate);
                that.Move(oldIndex, i);
            }
        }
    }
}
