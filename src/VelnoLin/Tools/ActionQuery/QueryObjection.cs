using System;
using System.Collections.Generic;
using System.Linq;
using TruePath.SmallBasics;

namespace VelnoLin.Tools.ActionQuery
{
    /// <summary>
    /// Object that defines a query response objection text.
    /// </summary>
    public class QueryObjection
    {
        /// <summary>
        /// Returns an enumeration with no objections.
        /// </summary>
        public static readonly IEnumerable<QueryObjection> None = Enumerable.Empty<QueryObjection>();

        /// <summary>
        /// Set once, so an objection's text cannot change after construction.
        /// </summary>
        private readonly string _description;

        /// <summary>
        /// Constructor for the QueryResultObjection.
        /// </summary>
        public QueryObjection(string text)
        {
            _description = text;
        }

        /// <summary>
        /// This is the response message for the query response.
        /// </summary>
        public String Description { get => _description; }
    }

    /// <summary>
    /// Static class for query object extenstions.
    /// </summary>
    public static class QueryObjectionExtensions
    {
        /// <summary>
        /// Checks if the query result has any objections.
        /// </summary>
        /// <param name="queryObjections">The enumeration in which to check for rejections.</param>
        /// <returns>True if there are any query objections.</returns>
        public static bool IsObjected(this IEnumerable<QueryObjection> queryObjections)
        {
            // A null enumeration throws ArgumentNullException. Callers should pass None instead of
            // null.
            return queryObjections.Any();
        }

        /// <summary>
        /// Check to see if the query has any rejections.
        /// </summary>
        /// <param name="queryObjections">The enumeration in which to check for rejections.</param>
        /// <returns>True if a query rejection is found, otherwise false.</returns>
        public static bool IsRejected(this IEnumerable<QueryObjection> queryObjections)
        {
            // Every rejection is also an objection, so IsRejected being true implies IsObjected is
            // true, but not the other way round.
            return queryObjections.OfType<QueryRejection>().Any();
        }

        /// <summary>
        /// Check if there are any objections.
        /// </summary>
        /// <param name="queryObjections">The enumeration in which to check for rejections.</param>
        /// <returns>True if the query does not have any objections and false if objections found.</returns>
        public static bool IsUnobjected(this IEnumerable<QueryObjection> queryObjections)
        {
            // Exact negation of IsObjected, so an empty sequence, including None, counts as
            // unobjected.
            return !queryObjections.IsObjected();
        }
    }
}
