/*
 * Holds a serializable query tree: key, operator and value elements plus nested sub lists,
 * combined as And or Or, with an optional sort order. Elements and sub lists are stored as their
 * concrete classes, so the add, remove and setter methods cast interface arguments down and throw
 * InvalidCastException for any other implementation. Mutating methods return the same instance so
 * calls can be chained. Getters hand out copied lists, so changing those lists leaves the query
 * untouched.
 */
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Tools.Query.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace VelnoLin.Tools.Extensions.Query
{
    /// <summary>
    /// The KnownType attributes let the data contract serializer accept the And and Or subclasses
    /// wherever a QueryList is declared, including inside the sub list field.
    /// </summary>
    [DataContract]
    [KnownType(typeof(AndQueryList))]
    [KnownType(typeof(OrQueryList))]
    public class QueryList : IQueryList
    {
        #region Private fields
        [DataMember]
        private readonly List<QueryElement> _queryElements;

        [DataMember]
        private Guid _guid;

        [DataMember]
        private List<QueryList> _subQueryLists;

        [DataMember]
        private QueryListType _queryListType;

        [DataMember]
        private OrderBy _queryOrderBy;

        #endregion

        /// <summary>
        /// An empty And list with a new Guid: it has no elements and so matches everything.
        /// </summary>
        public QueryList() : this(new List<QueryElement>(), Guid.NewGuid(), new List<QueryList>(), QueryListType.And, new OrderBy())
        {
        }

        /// <summary>
        /// Both sequences are copied with ToList, so later changes to the caller's collections
        /// don't reach this list, and a null sequence throws ArgumentNullException; orderBy is kept
        /// as given and may be null.
        /// </summary>
        public QueryList(IEnumerable<QueryElement> queryElements, Guid guid, IEnumerable<QueryList> subQueryLists, QueryListType queryListType, OrderBy orderBy)
        {
            _queryElements = queryElements.ToList();
            _guid = guid;
            _subQueryLists = subQueryLists.ToList();
            _queryListType = queryListType;
            _queryOrderBy = orderBy;
        }

        public List<IQueryElement> QueryElements
        {
            // Each call builds a new list: adding to it changes nothing here, though the element
            // objects themselves are shared.
            get => new List<IQueryElement>(_queryElements);
            internal set
            {
                // Clearing first makes the setter replace the elements rather than append; a null
                // value throws only after the clear, leaving the list empty.
                _queryElements.Clear();
                foreach (var newElement in value)
                    _queryElements.Add((QueryElement)newElement);
            }
        }

        public List<IQueryList> SubQueryLists
        {
            get => new List<IQueryList>(_subQueryLists);
            protected set
            {
                _subQueryLists.Clear();

                // Unlike the QueryElements setter, a null value here just leaves the sub lists
                // empty.
                if (value == null)
                    return;

                _subQueryLists.AddRange(value.Cast<QueryList>());
            }
        }

        public OrderBy QueryOrderDirection
        {
            get => _queryOrderBy;
            protected set => _queryOrderBy = value;
        }

        public Guid Guid => _guid;

        public QueryListType QueryType
        {
            get => _queryListType;
            protected set => _queryListType = value;
        }

        public IQueryList AddQueryEntry(string key, object value) 
        {
            this._queryElements.Add(new QueryElement(key, value, QueryOperator.Default));
            return this;
        }

        public IQueryList AddQueryEntry(string key, object value, QueryOperator queryOperator)
        {                
            this._queryElements.Add(new QueryElement(key, value, queryOperator));
            return this;
        }

        public IQueryList AddQueryEntry(IQueryElement queryElement)
        {
            this._queryElements.Add((QueryElement)queryElement);
            return this;
        }

        public IQueryList AddSubQueryList(IQueryList subQueryList)
        {
            this._subQueryLists.Add((QueryList)subQueryList);
            return this;
        }

        public IQueryList RemoveQueryEntry(IQueryElement kvp)
        {
            // Removes only the first element that QueryElement's equality matches and does nothing
            // when none does.
            this._queryElements.Remove((QueryElement)kvp);
            return this;
        }

        public IQueryList RemoveSubQueryList(Guid queryListGuid)
        {
            // Only direct sub lists are searched, not nested ones, and only the first with a
            // matching Guid is removed.
            var subQuery = _subQueryLists.Where(queryList => queryList.Guid.Equals(queryListGuid)).FirstOrDefault();

            if (subQuery == null)
            {
                return this;
            }

            this._subQueryLists.Remove(subQuery);

            return this;
        }

        public bool ExistsInQueryEntryList(IQueryElement queryElement)
        {
            return _queryElements.Contains(queryElement);
        }

        public List<IQueryElement> FindAllByKey(string key)
        {
            // Keys must match exactly through Equals; an element whose Key is null throws
            // NullReferenceException.
            return new List<IQueryElement>(_queryElements.Where(queryElement => queryElement.Key.Equals(key)).ToList());
        }

        public IQueryList AddOrderByEntry(OrderByElement orderByElement)
        {
            // The sort order can be null if the constructor received null or deserialization
            // supplied none, so it is created on first use.
            if (_queryOrderBy == null)
            {
                _queryOrderBy = new OrderBy();
            }

            this._queryOrderBy.AddOrderByElement(orderByElement);

            return this;
        }

        public IQueryList AddOrderByEntry(string orderByProperty, QueryOrderType orderByType)
        {
            var orderByElement = new OrderByElement
            {
                PropertyName = orderByProperty,

            };

            // The direction is set after the initializer, and the element then goes through the
            // same lazy null check as the other overload.
            orderByElement.OrderDirection = orderByType;

            if (_queryOrderBy == null)
            {
                _queryOrderBy = new OrderBy();
            }

            _queryOrderBy.AddOrderByElement(orderByElement);

            return this;
        }

        /// <summary>
        /// The query as text, for the log: the list type with its elements and sub lists, then the sort order.
        /// </summary>
        public string Dump()
        {
            // Each sub list adds its own Dump output, so nesting shows as nested parentheses, e.g.
            // And(Age Default 30, Or(Name Default x)).
            var entries = _queryElements.Select(element => $"{element.Key} {element.Operator} {DumpValue(element.Value)}")
                .Concat(_subQueryLists.Select(subQueryList => subQueryList.Dump()));
            var dump = $"{_queryListType}({string.Join(", ", entries)})";

            // The OrderBy part is left out when there is no sort order or it has no elements.
            if (_queryOrderBy != null && _queryOrderBy.OrderByElements.Any())
                dump += " OrderBy(" + string.Join(", ", _queryOrderBy.OrderByElements.Select(element => $"{element.PropertyName} {element.OrderDirection}")) + ")";

            return dump;
        }

        private static string DumpValue(object value)
        {
            // Object arrays are listed in brackets, e.g. new object[] { 1, 2 } gives [1, 2]; any
            // other value uses ToString, and null prints as null.
            return value is object[] values ? "[" + string.Join(", ", values) + "]" : value?.ToString() ?? "null";
        }
    }
}
