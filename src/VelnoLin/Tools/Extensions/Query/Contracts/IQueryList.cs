/*
 * Contract for a query tree: conditions combined by the list's QueryListType (And or Or), plus
 * nested sub-lists and ordering entries. The add and remove methods return an IQueryList, which
 * lets calls be chained. ServiceKnownType attributes let WCF serialize the listed implementations
 * behind the interface.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace VelnoLin.Tools.Extensions.Query.Contracts
{
    [ServiceKnownType(typeof(OrQueryList))]
    [ServiceKnownType(typeof(AndQueryList))]
    [ServiceKnownType(typeof(QueryList))]
    public interface IQueryList
    {
        /// <summary>
        /// Identifies the list, so a parent can drop it through RemoveSubQueryList.
        /// </summary>
        Guid Guid { get; }

        QueryListType QueryType { get; }
        List<IQueryElement> QueryElements { get; }
        List<IQueryList> SubQueryLists { get; }

        OrderBy QueryOrderDirection { get; }

        
        IQueryList AddQueryEntry(string key, object value);
        
        IQueryList AddQueryEntry(string key, object value, QueryOperator queryOperator);
        
        IQueryList AddQueryEntry(IQueryElement queryElement);
        
        IQueryList AddSubQueryList(IQueryList subQueryList);
        
        IQueryList RemoveQueryEntry(IQueryElement queryElement);
        
        IQueryList RemoveSubQueryList(Guid queryListGuid);
        
        bool ExistsInQueryEntryList(IQueryElement queryElement);
        
        List<IQueryElement> FindAllByKey(string key);

        IQueryList AddOrderByEntry(OrderByElement orderByElement);
        IQueryList AddOrderByEntry(string orderByProperty, QueryOrderType orderByType);

        /// <summary>
        /// The query as text, for the log.
        /// </summary>
        string Dump();
    }
}
