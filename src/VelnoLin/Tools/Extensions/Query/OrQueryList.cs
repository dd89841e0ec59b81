/*
 * Serializable query list fixed to the Or type, whether built empty or from elements, subquery
 * lists, an identifier and ordering.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Query.Contracts;
using System.Runtime.Serialization;

namespace VelnoLin.Tools.Extensions.Query
{
    [DataContract]
    public class OrQueryList : QueryList, IOrQueryList
    {
        public OrQueryList() : base()
        {
            // Set after base() runs, so it overrides whatever type the base assigned.
            QueryType = QueryListType.Or;
        }
        public OrQueryList(IEnumerable<VelnoLin.Tools.Query.Contracts.QueryElement> queryElements, Guid guid, IEnumerable<QueryList> subQueryLists, OrderBy orderBy) : base(queryElements, guid, subQueryLists, QueryListType.Or, orderBy)
        {

        }
    }
}
