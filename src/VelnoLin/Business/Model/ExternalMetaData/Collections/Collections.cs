using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.Model.ExternalMetaData.Metaprogramming;

namespace VelnoLin.Business.Model.ExternalMetaData.Collections
{
    /// <summary>
    /// Collection related extension functions
    /// </summary>
    public static class Collections
    {
        /// <summary>
        /// Flattens full object hierarchy into underlying MetaPropertyNodes
        /// </summary>
        /// <param name="target">The object to build the MetaTree from</param>
        /// <returns>The underlying MetaPropertyNodes</returns>
        public static IEnumerable<MetaPropertyNode> FlattenMetaTree(this object target)
        {
            // Only leaf nodes are returned, so objects that serve as inner nodes of the tree are
            // not yielded here.
            return target.ToMetaTree().Root.ListLeaves();
        }

        /// <summary>
        /// Helps to avoid NullReference exceptions when converting an object to `IEnumerable`.
        /// </summary>
        /// <param name="target">Object to be cast as an IEnumerable</param>
        /// <returns>Best attempt to cast the object, alternativly return `Enumerable.Empty()`</returns>
        public static IEnumerable<object> NullSafeEnumeration(this object target)
        {
            // Only sequences of reference-type elements match the first cast, because generic
            // variance does not apply to value types. A List<int> or an int[] therefore yields an
            // empty sequence, as do null and non-enumerable objects.
            return (target as IEnumerable<object>) ?? (target as object[]) ?? Enumerable.Empty<object>();
        }

        /// <summary>
        /// Returns a readable representation of all object graph into underlying MetaPropertyNodes
        /// </summary>
        /// <param name="target">The object to build the MetaTree from</param>
        /// <returns>A readable representation of all object graph into underlying MetaPropertyNodes</returns>
        public static string Display(this object target)
        {
            // The output is built from the leaves only and does not show the tree structure.
            return target.FlattenMetaTree().Display();
        }

        /// <summary>
        /// Attempts to traverse the given path of the object
        /// Uses the / char to separate property names
        /// For example given an object "a" you can access a path like
        /// b1/c2
        /// which would mean
        /// a.b1.c2
        /// </summary>
        /// <param name="target">The object to traverse the path of</param>
        /// <param name="path">The path in the object</param>
        /// <returns>The object at the given path, null if not found</returns>
        public static object Lookup(this object target, string path)
        {
            // Split keeps empty entries, so "b1//c2" yields three segments, one of them empty.
            var split = path.Split('/');
            var current = target;
            foreach (var s in split)
            {
                // A path segment that names no public instance property makes GetProperty return
                // null, so null is returned from the walk. An empty path, or a doubled
                // or trailing slash, gives an empty segment with the same result.
                var child = current.GetType().GetProperty(s)?.GetValue(current);
                // A null value part way along the path stops the walk here, so null is returned
                // without evaluating the remaining segments.
                if (child == null)
                {
                    return null;
                }

                current = child;
            }

            return current;
        }

        /// <summary>
        /// Searched the ancestors in the meta tree within this object hierarchy to find the first instance of the given type.
        /// </summary>
        /// <typeparam name="T">The type to search the ancestors for</typeparam>
        /// <param name="target">The object to search the ancestors in</param>
        /// <returns>The first ancestor matching the targeted type, otherwise `default`</returns>
        public static T FindAncestor<T>(this object target) => target.FlattenMetaTree()
                                                                     .Select(x => x.Value)
                                                                     .OfType<T>()
                                                                     .FirstOrDefault();

        /// <summary>
        /// Searches all ancestors in this object tree to find all instances of the given type.
        /// </summary>
        /// <typeparam name="T">The type to search the ancestors for</typeparam>
        /// <param name="target">The object to search the tree for</param>
        /// <returns>The set of objects found that match the given type</returns>
        public static IEnumerable<T> FindAncestors<T>(this object target) => target.FlattenMetaTree()
                                                                                   .Select(x => x.Value)
                                                                                   .OfType<T>();
    }
}
