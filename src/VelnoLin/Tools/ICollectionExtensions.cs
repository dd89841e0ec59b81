using System.Collections.Generic;
using System.Linq;

public static class ICollectionExtensions
{
    /// <summary>
    /// Allow to add item in a not-null list.
    /// <example> code :
    /// {
    ///     var testList = new List&lt;int> { 1, 2, 3 };
    ///     testList.AddUnique(1);
    /// }
    /// result :
    ///   testList = {1, 2, 3}
    /// </example>
    /// </summary>
    /// <typeparam name="TItem">Type of the items</typeparam>
    /// <param name="list">List to which the item must be added</param>
    /// <param name="item">Item to add</param>
    public static void AddUnique<TItem>(this ICollection<TItem> list, TItem item)
    {
        // Nulls are matched explicitly and everything else uses Equals, so a null item is added at
        // most once. The scan is linear, so adding n items one by one costs O(n squared).
        if (!list.Any(e => e == null && item == null || e != null && item != null && e.Equals(item)))
        {
            list.Add(item);
        }
    }
    /// <summary>
    /// Allow to add a collection of item in a not-null list.
    /// <example> code :
    /// {
    ///     var testList = new List&lt;int> { 1, 2, 3, 4 };
    ///     var testForAdd = new List&lt;int> { 1, 2, 3 };
    ///     testList.AddRange(testForAdd);
    /// }
    /// result :
    ///   testList = {1, 2, 3, 4, 1, 2, 3}
    /// </example>
    /// </summary>
    /// <typeparam name="TItem">Type of the items in the collections</typeparam>
    /// <param name="list">List to which the item must be added</param>
    /// <param name="items">Items to add</param>
    public static void AddRange<TItem>(this ICollection<TItem> list, IEnumerable<TItem> items)
    {
        // ToList copies the items first, which lets items be the list itself without breaking
        // enumeration. For example, {1,2} becomes {1,2,1,2}.
        items.ToList().ForEach(list.Add);
    }
    /// <summary>
    /// Allow to add a collection of item in a not-null list.
    /// <example> code :
    /// {
    ///     var testList = new List&lt;int> { 1, 2, 3, 4 };
    ///     var testForAdd = new List&lt;int> { 1, 2, 3 };
    ///     testList.AddRangeUnique(testForAdd);
    /// }
    /// result :
    ///   testList = {1, 2, 3, 4}
    /// </example>
    /// </summary>
    /// <typeparam name="TItem">Type of the items in the collections</typeparam>
    /// <param name="list">List to which the item must be added</param>
    /// <param name="items">Items to add</param>
    public static void AddRangeUnique<TItem>(this ICollection<TItem> list, IEnumerable<TItem> items)
    {
        // Each item is checked against the list as it grows, so duplicates inside items are
        // dropped as well. For example, {1} plus {2,2} gives {1,2}.
        items.ToList().ForEach(list.AddUnique);
    }

    /// <summary>
    /// Allow to synchronize two collection
    /// </summary>
    /// <typeparam name="TTarget">Type of the target to synchronize</typeparam> 
    /// <typeparam name="TSource">Type of the source to synchronize from</typeparam> 
    /// <param name="target">The target to synchronize</param> 
    /// <param name="source">The source to synchronize</param> 
    /// <param name="equals">Method to determine if item are equals</param> 
    /// <param name="constructor">Constructor to construct the item in the target from the source item</param>
    public static void SynchronizeWith<TTarget, TSource>(this ICollection<TTarget> target, IEnumerable<TSource> source, System.Func<TTarget, TSource, bool> equals, System.Func<TSource, TTarget> constructor)
    {
        // Removal is done before additions, so newly constructed items are never compared against
        // the source for removal. ToList materialises each difference before the target is
        // changed.
        target.Except(source, equals).ToList().ForEach(item => target.Remove(item));
        // After the removals, every remaining target item matches some source item. Only unmatched
        // source items are constructed and added, and existing matches keep their instances.
        source.Except(target, equals).ToList().ForEach(item => target.Add(constructor(item)));
    }

    /// <summary>
    /// Allow to get the different items in two list using an equals lambda
    /// </summary>
    /// <typeparam name="TSource">Type of the source to except</typeparam> 
    /// <typeparam name="TTarget">Type of the target</typeparam> 
    /// <param name="source">the source to except</param> 
    /// <param name="except">The items to except</param> 
    /// <param name="equals">Method to determine if item are equals</param>
    /// <returns>Collection of differents items</returns>
    public static IEnumerable<TSource> Except<TSource, TTarget>(this IEnumerable<TSource> source, IEnumerable<TTarget> except, System.Func<TSource, TTarget, bool> equals)
    {
        // An item is kept only if no element of except matches it. If except is empty, every item
        // is kept. Evaluation is deferred and costs source times except calls to equals.
        return source.Where(item => except.All(target => !equals(item, target)));
    }

    /// <summary>
    /// Allow to get the different items in two list using an equals lambda
    /// </summary>
    /// <typeparam name="TSource">Type of the source to except</typeparam>
    /// <typeparam name="TTarget">Type of the target</typeparam>
    /// <param name="source">the source to except</param>
    /// <param name="except">The items to except</param>
    /// <param name="equals">Method to determine if item are equals</param>
    /// <returns>Collection of differents items</returns>
    public static IEnumerable<TSource> Except<TSource, TTarget>(this IEnumerable<TSource> source, IEnumerable<TTarget> except, System.Func<TTarget, TSource, bool> equals)
    {
        // This overload takes the comparer with its arguments in the opposite order and swaps them
        // before delegating. With equally typed collections, overload resolution between the two
        // Except methods can become ambiguous.
        return source.Except(except, (t, s) => equals(s, t));
    }
}
