using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

/// <summary>
/// Extensions of the <see cref="IEnumerable{T}"/> - <see cref="Enumerable"/> types.
/// </summary>
public static class IEnumerableExtensions
{
    /// <summary>
    /// Determines whether the <paramref name="enumerable"/> is null or empty.
    /// </summary>
    /// <typeparam name="TItem">The item type.</typeparam>
    /// <param name="enumerable"></param>
    /// <returns>True, when the enumeration is null or empty.</returns>
    [DebuggerNonUserCode]
    public static bool IsNullOrEmpty<TItem>(this IEnumerable<TItem> enumerable)
    {
        // Any stops after the first element, so a lazy source is only partly enumerated here, but
        // it still runs once more if the caller enumerates it again.
        return enumerable == null || !enumerable.Any();
    }

    /// <summary>
    /// Splits the <paramref name="source"/> into lists of at most <paramref name="maxNumOfChunkEntries"/> items, in order.
    /// </summary>
    public static List<List<TItem>> ChunkBy<TItem>(this IEnumerable<TItem> source, int maxNumOfChunkEntries)
    {
        return source.Select((item, index) => (item, index))
            .GroupBy(entry => entry.index / maxNumOfChunkEntries, entry => entry.item)
            .Select(chunk => chunk.ToList())
            .ToList();
    }

    /// <summary>
    /// Determines whether the <paramref name="enumerable"/> is not null or empty.
    /// </summary>
    /// <typeparam name="TItem">The item type.</typeparam>
    /// <param name="enumerable"></param>
    /// <returns>True, when the enumeration is not null and not empty.</returns>
    [DebuggerNonUserCode]
    public static bool IsNotNullOrEmpty<TItem>(this IEnumerable<TItem> enumerable)
    {
        return !enumerable.IsNullOrEmpty();
    }

    /// <summary>
    /// Creates a new <see cref="IEnumerable{T}"/> that contains <paramref name="item"/> as its only member.
    /// </summary>
    /// <typeparam name="TItem">Member type of the resulting enumerable.</typeparam>
    /// <param name="item">Item that will be used as sole member of the new enumerable.</param>
    /// <returns>An <see cref="IEnumerable{T}"/> containing <paramref name="item"/> as its only element.</returns>
    [DebuggerNonUserCode]
    public static IEnumerable<TItem> AsEnumerable<TItem>(this TItem item)
    {
        // Written as an iterator, so a fresh one-element sequence is produced on every
        // enumeration.
        yield return item;
    }

    [DebuggerNonUserCode]
    public static IEnumerable<TItem> Append<TItem>(this IEnumerable<TItem> enumerable, TItem item)
    {
        // Deferred: the source is not read until the result is enumerated.
        return enumerable.Concat(item.AsEnumerable());
    }

    /// <summary>
    /// For each of the items of the <paramref name="enumeration"/> perform the <paramref name="action"/>
    /// </summary>
    /// <typeparam name="TItem">Type of the enumerable to iterate.</typeparam>
    /// <param name="enumeration">Enumeration of items to iterate over.</param>
    /// <param name="action">Action to perform for each of the items.</param>
    /// <returns><paramref name="enumeration"/>.</returns>
    [DebuggerNonUserCode]
    public static IEnumerable<TItem> ForEach<TItem>(this IEnumerable<TItem> enumeration, Action<TItem> action)
    {
        // The index is ignored so both overloads share one loop and one null check on the action.
        return enumeration.ForEach((item, _) => action(item));
    }

    /// <summary>
    /// For each of the items of the <paramref name="enumeration"/> perform the <paramref name="action"/>
    /// </summary>
    /// <typeparam name="TItem">Type of the enumerable to iterate.</typeparam>
    /// <param name="enumeration">Enumeration of items to iterate over.</param>
    /// <param name="action">Action to perform for each of the items.</param>
    /// <returns><paramref name="enumeration"/>.</returns>
    [DebuggerNonUserCode]
    public static IEnumerable<TItem> ForEach<TItem>(this IEnumerable<TItem> enumeration, Action<TItem, int> action)
    {
        Assertion.NotNull(action, () => action);

        var i = 0;
        // Runs eagerly, unlike the deferred LINQ operators, so the actions fire when this method
        // is called.
        foreach (var item in enumeration)
        {
            // The index is zero-based and counts items in enumeration order.
            action(item, i++);
        }

        // The same instance is returned for chaining; a lazy source will be enumerated again by
        // whoever consumes the result.
        return enumeration;
    }

    public static TSource MinBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
    {
        return source.MinBy(selector, Comparer<TKey>.Default);
    }

    /// <summary>
    /// The elements up to and including the first one that matches the predicate; all of them when
    /// none matches.
    /// </summary>
    public static IEnumerable<TSource> TakeUntil<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
    {
        foreach (var item in source)
        {
            yield return item;
            if (predicate(item))
            {
                yield break;
            }
        }
    }

    public static Dictionary<TKey, TValue> ToDictionary<TKey, TValue>(this IEnumerable<Tuple<TKey, TValue>> tuples)
    {
        // A duplicate Item1 makes ToDictionary throw, and a null key throws as well.
        return tuples.ToDictionary(key => key.Item1, value => value.Item2);
    }

    public static TSource MinBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector, IComparer<TKey> comparer)
    {
        Assertion.NotNull(source, () => source);
        Assertion.NotNull(selector, () => selector);
        Assertion.NotNull(comparer, () => comparer);

        using (var sourceIterator = source.GetEnumerator())
        {
            // An empty sequence throws rather than returning default, since there is no meaningful
            // minimum.
            if (!sourceIterator.MoveNext())
            {
                throw new InvalidOperationException("Sequence was empty");
            }
            TSource min = sourceIterator.Current;
            // The key is computed once per element and cached, so the selector runs exactly once
            // per item.
            var minKey = selector(min);
            while (sourceIterator.MoveNext())
            {
                TSource candidate = sourceIterator.Current;
                TKey candidateProjected = selector(candidate);
                // Strictly less than, so among equal keys the earliest element is kept.
                if (comparer.Compare(candidateProjected, minKey) < 0)
                {
                    min = candidate;
                    minKey = candidateProjected;
                }
            }
            return min;
        }
    }

    public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
    {
        // Created when enumeration starts, so each enumeration of the result tracks keys afresh.
        var knownKeys = new HashSet<TKey>();
        foreach (var element in source)
        {
            // HashSet.Add returns false for a key already seen, so the first element per key wins
            // and source order is kept. Keys are compared with the default equality comparer, and
            // a null key is allowed once.
            if (knownKeys.Add(keySelector(element)))
                yield return element;
        }
    }

    /// <summary>
    /// Determines whether a sequence contains a specified element by using the default equality comparer.
    /// </summary>
    public static bool In<T>(this T element, params T[] elements)
    {
        // The element may be null; Contains then looks for a null entry.
        return elements.Contains(element);
    }

    /// <summary>
    /// Determines whether a sequence does not contain a specified element by using the default equality comparer.
    /// </summary>
    public static bool NotIn<T>(this T element, params T[] elements)
    {
        return !elements.Contains(element);
    }

    /// <summary>
    /// Determines whether two sequences are equal by comparing the elements by using a specified <see cref="Func{T,TResult}"/>.
    /// </summary>
    /// <typeparam name="T">The type of the elements of source.</typeparam>
    /// <param name="sourceEnumerable">Enumerable to compare elements from.</param>
    /// <param name="targetEnumerable">Enumerable to compare to <paramref name="sourceEnumerable"/>.</param>
    /// <param name="equalityCompareFunc">A <see cref="Func{T,TResult}"/> to compare each element of the two sequences.</param>
    /// <returns>true if the two source sequences are of equal length and their corresponding elements are equal according to the specified <paramref name="equalityCompareFunc"/>; otherwise, false.</returns>
    public static bool SequenceEqual<T>(this IEnumerable<T> sourceEnumerable, IEnumerable<T> targetEnumerable, Func<T, T, bool> equalityCompareFunc)
    {
        return sourceEnumerable.SequenceEqual(targetEnumerable, LinqEqualityComparer<T>.Create(equalityCompareFunc));
    }

    /// <summary>
    /// Returns the first element of a sequence and if it's empty or the element is null throws a <see cref="InvalidOperationException"/>.
    /// </summary>
    /// <typeparam name="T">The type of the elements of source.</typeparam>
    /// <param name="sourceEnumerable">An <see cref="IEnumerable{T}"/> to return the first element of.</param>
    /// <param name="errorHint">Explains where this exception originates from.</param>
    /// <returns>The first element of the sequence.</returns>
    /// <exception cref="InvalidOperationException">The first element is null or source is empty.</exception>
    /// <exception cref="ArgumentNullException">source is null.</exception>
    public static T First<T>(this IEnumerable<T> sourceEnumerable, string errorHint)
    {
        if (sourceEnumerable == null) throw new ArgumentNullException(nameof(sourceEnumerable));

        T firstElement = sourceEnumerable.FirstOrDefault();

        // A null first element is treated the same as an empty sequence, so a sequence starting
        // with null throws even though it has items. For value types default is not null, so an
        // empty sequence of int returns 0 rather than throwing.
        if (firstElement == null)
            throw new InvalidOperationException($"{errorHint} - Sequence contains no elements.");

        return firstElement;
    }

    /// <summary>
    /// Returns the only element of a sequence and if it's empty or the element is null throws a <see cref="InvalidOperationException"/>.
    /// </summary>
    /// <typeparam name="T">The type of the elements of source.</typeparam>
    /// <param name="sourceEnumerable">An <see cref="IEnumerable{T}"/> to return the only element of.</param>
    /// <param name="errorHint">Explains where this exception originates from.</param>
    /// <returns>The only element of the sequence.</returns>
    /// <exception cref="InvalidOperationException">source has more than one element. -or- The element is null or source is empty.</exception>
    /// <exception cref="ArgumentNullException">source is null.</exception>
    public static T Single<T>(this IEnumerable<T> sourceEnumerable, string errorHint)
    {
        T singleElement = sourceEnumerable.SingleOrDefault(errorHint);

        // As in First, a lone null element and an empty sequence both end up here with the same
        // message. For value types an empty sequence returns default instead of throwing.
        if (singleElement == null)
            throw new InvalidOperationException($"{errorHint} - Sequence contains no elements.");

        return singleElement;
    }

    /// <summary>
    /// Returns the only element of a sequence, or a default value if the sequence is empty; this method throws an exception if <paramref name="sourceEnumerable"/> has more than one element.
    /// </summary>
    /// <typeparam name="T">The type of the elements of source.</typeparam>
    /// <param name="sourceEnumerable">An <see cref="IEnumerable{T}"/> to return the only element of.</param>
    /// <param name="errorHint">Explains where this exception originates from.</param>
    /// <returns>The only element of the sequence.</returns>
    /// <exception cref="InvalidOperationException">source has more than one element.</exception>
    /// <exception cref="ArgumentNullException">source is null.</exception>
    public static T SingleOrDefault<T>(this IEnumerable<T> sourceEnumerable, string errorHint)
    {
        // Materialized fully so the count can be checked; the whole source is read even when it
        // holds many items.
        List<T> sourceList = sourceEnumerable.ToList();

        if (sourceList.Count > 1)
            throw new InvalidOperationException($"{errorHint} - Sequence contains more than one element.");

        return sourceList.FirstOrDefault();
    }

    /// <summary>
    /// Groups the provided <paramref name="sourceEnumerable"/> elements into chunks of <paramref name="chunkSize"/>.
    /// </summary>
    /// <remarks>https://stackoverflow.com/a/9873799</remarks>
    /// <typeparam name="T">The type of the elements of source.</typeparam>
    public static IEnumerable<IEnumerable<T>> Chunkify<T>(this IEnumerable<T> sourceEnumerable, int chunkSize)
    {
        if (sourceEnumerable == null) throw new ArgumentNullException(nameof(sourceEnumerable));
        // Checked here, but because the method uses yield, neither check runs until the result is
        // first enumerated.
        if (chunkSize < 1) throw new ArgumentOutOfRangeException(nameof(chunkSize));

        // The source is copied to an array once, so a lazy or one-pass source is enumerated a
        // single time. Each chunk is a deferred Take over the current array, and the next line
        // replaces the variable rather than the array, so chunks stay valid even when consumed
        // later. Each pass copies the remainder, so 10 items in chunks of 3 give chunks of 3, 3, 3
        // and 1.
        var sourceArray = sourceEnumerable.ToArray();
        while (sourceArray.Any())
        {
            yield return sourceArray.Take(chunkSize);
            sourceArray = sourceArray.Skip(chunkSize).ToArray();
        }
    }

    /// <summary>
    /// Casts the elements of a sequence, as <see cref="Enumerable.Cast{TResult}"/> does. Extension methods of the
    /// global namespace are found before those of a file's usings, so without this one a sequence's
    /// <c>.Cast&lt;T&gt;()</c> would bind to <see cref="ObjectExtensions.Cast{TObject}"/>, which casts the sequence itself.
    /// </summary>
    [DebuggerNonUserCode]
    public static IEnumerable<TResult> Cast<TResult>(this System.Collections.IEnumerable source)
    {
        return Enumerable.Cast<TResult>(source);
    }

    /// <summary>
    /// The items' texts joined by <paramref name="separator"/>, for log messages. A null sequence throws.
    /// </summary>
    public static string ToSeparatedString<TItem>(this IEnumerable<TItem> enumerable, string separator)
    {
        return string.Join(separator, enumerable);
    }

    /// <summary>
    /// The only item of the <paramref name="enumerable"/>; the <paramref name="givenDefault"/> when it
    /// is null, empty or holds more than one item.
    /// </summary>
    public static TItem SaveSingleOrGivenDefault<TItem>(this IEnumerable<TItem> enumerable, TItem givenDefault = default(TItem))
    {
        if (enumerable == null)
            return givenDefault;

        using (var enumerator = enumerable.GetEnumerator())
        {
            if (!enumerator.MoveNext())
                return givenDefault;

            var item = enumerator.Current;
            return enumerator.MoveNext() ? givenDefault : item;
        }
    }
}
