using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace VelnoLin.Tools.Extensions.Query.Contracts
{
    /// <summary>
    /// A query list bundles 'mini queries' (query elements)
    /// and 'sub lists' ('sub queries') to more complex queries.
    /// It can be strung up to virtually arbitary complexity.
    /// 
    /// It contains three elements:
    ///     - a query type (how will the elements and sub lists concatenated?) -> 'QueryType'
    ///     - a list of query elements to operate upon -> 'QueryElements'
    ///     - a list of query lists (sub queries) ->    'SubQueryLists'
    /// 
    /// An IQueryList could for example be used for searching for entities where:
    /// (name == 'Smith' and surname = 'Steven' AND {(gender == male OR gender == female)}
    /// which corresponds to:
    ///     - with query elements: name == 'Smith', surname == 'Steven'
    ///       concatenated by the query type (here: by 'And')
    ///     - and with a subquerylist (in brackets {}) for the gender elements,
    ///       which is concatenated to the neighbouring list items via 'and'
    ///     - and with the inner sub query list beeing concatenated by 'OR'
    /// </summary>
    [ServiceKnownType(typeof(QueryList))]
    [ServiceKnownType(typeof(OrQueryList))]
    [ServiceKnownType(typeof(AndQueryList))]
    public interface IQueryList
    {
        /// <summary>
        /// RemoveSubQueryList finds sub-lists by this Guid, so each list needs its own.
        /// </summary>
        Guid Guid { get; }
        /// <summary>
        /// This joins both the elements and the sub-lists of this list, with nesting giving the
        /// brackets.
        /// </summary>
        QueryListType QueryType { get; }
        /// <summary>
        /// Returned as mutable lists, so callers can change them without the Add and Remove
        /// methods.
        /// </summary>
        List<IQueryElement> QueryElements { get; }
        List<IQueryList> SubQueryLists { get; }
        OrderBy QueryOrderDirection { get; }
        void AddQueryEntry(string key, object value);
        void AddQueryEntry(string key, object value, QueryOperator queryOperator);
        void AddQueryEntry(IQueryElement queryElement);
        void AddSubQueryList(IQueryList subQueryList);
        void RemoveQueryEntry(IQueryElement queryElement);
        void RemoveSubQueryList(Guid queryListGuid);
        bool ExistsInQueryEntryList(IQueryElement queryElement);
        /// <summary>
        /// This can return several elements, because one key may appear under different operators.
        /// </summary>
        List<IQueryElement> FindAllByKey(string key);
        void AddOrderByEntry(OrderByElement orderByElement);
        void AddOrderByEntry(string orderByProperty, QueryOrderType orderByType);
        string Dump();
    }
}
