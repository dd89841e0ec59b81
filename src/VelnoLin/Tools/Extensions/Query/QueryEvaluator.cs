/*
 * Filters and sorts sequences of objects using a query tree whose elements name properties by
 * string. ApplyQuery wraps each item in IsQueryListMatching, which walks And and Or lists
 * recursively and reads each element's property through a PropertyTable of compiled getters. It
 * then sorts with QueryComparer when the list has order keys. String and LIKE comparisons use the
 * supplied CompareInfo and CompareOptions, so the caller sets the culture and case rules. One
 * PropertyTable is built per call unless one is passed in, and it is shared by every item's filter
 * and by the comparer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using VelnoLin.Tools.Extensions.Query.Contracts;

namespace VelnoLin.Tools.Extensions.Query
{
    public static class QueryEvaluator
    {
        /// <summary>
        /// Both overloads only compose deferred operators. Matching and sorting run when the result
        /// is enumerated, so an unknown property name or operator throws then, not here. The
        /// identity key lets the QueryComparer decide the whole order.
        /// </summary>
        public static ParallelQuery<T> ApplyQuery<T>(
            this ParallelQuery<T> data,
            IQueryList queryList,
            CompareInfo compareInfo,
            CompareOptions compareOptions,
            PropertyTable<T> table = null)
        {
            // Building a table compiles a getter for every public property of T, so it is done
            // once here. The same instance is captured by the filter lambda and the comparer, and
            // after construction it is only read.
            table = table ?? new PropertyTable<T>();
            
            data = data.Where(item => IsQueryListMatching(item, queryList, compareInfo, compareOptions, table));
                
            // QueryOrderDirection is dereferenced without a null check, so a query list needs an
            // order object even when it has no order elements. An empty one skips sorting.
            if (queryList.QueryOrderDirection.OrderByElements.Any())
            {
                data = data.OrderBy(
                    patient => patient,
                    new QueryComparer<T>(queryList.QueryOrderDirection, compareInfo, compareOptions, table));
            }

            return data;
        }
        
        /// <summary>
        /// Same steps as the ParallelQuery overload, applied to a sequential sequence.
        /// </summary>
        public static IEnumerable<T> ApplyQuery<T>(
            this IEnumerable<T> data,
            IQueryList queryList,
            CompareInfo compareInfo,
            CompareOptions compareOptions,
            PropertyTable<T> table = null)
        {
            table = table ?? new PropertyTable<T>();
            
            data = data.Where(item => IsQueryListMatching(item, queryList, compareInfo, compareOptions, table));
                
            if (queryList.QueryOrderDirection.OrderByElements.Any())
            {
                data = data.OrderBy(
                    patient => patient,
                    new QueryComparer<T>(queryList.QueryOrderDirection, compareInfo, compareOptions, table));
            }

            return data;
        }

        /// <summary>
        /// Without a table, each call builds and compiles a new one, so callers testing many items
        /// should pass a shared table.
        /// </summary>
        public static bool IsMatch<T>(T item, IQueryList queryList, CompareInfo compareInfo, CompareOptions compareOptions, PropertyTable<T> table = null)
        {
            return IsQueryListMatching(item, queryList, compareInfo, compareOptions, table ?? new PropertyTable<T>());
        }

        /// <summary>
        /// Follows the IComparer sign convention: negative when itemA sorts first under the order's
        /// keys, zero when all keys tie.
        /// </summary>
        public static int Compare<T>(T itemA, T itemB, OrderBy order, CompareInfo compareInfo, CompareOptions compareOptions, PropertyTable<T> table = null)
        {
            QueryComparer<T> comparer = new QueryComparer<T>(order, compareInfo, compareOptions, table ?? new PropertyTable<T>());
            return comparer.Compare(itemA, itemB);
        }
        
        /// <summary>
        /// Looks up compiled getters and declared types for T's properties by name. Every accessor
        /// indexes the dictionary directly, so an unknown name, or one cased differently, throws
        /// KeyNotFoundException.
        /// </summary>
        public class PropertyTable<T>
        {
            /// <summary>
            /// Returns the property's value typed as object, so value types arrive boxed and null
            /// stays null.
            /// </summary>
            public delegate object PropertyGetter(T instance);
            private class TableEntry
            {
                public PropertyGetter Getter
                {
                    get;
                    set;
                }

                public PropertyInfo PropertyInfo
                {
                    get;
                    set;
                }
            }
            
            private IDictionary<string, TableEntry> _table;

            public PropertyTable()
            {
                _table = BuildPropertyTable(typeof(T));
            }

            /// <summary>
            /// Returns the getter and the declared property type together. The declared type, not
            /// the runtime value, picks the comparison rule in CompareImpl and
            /// IsQueryElementMatching.
            /// </summary>
            public PropertyGetter GetPropertyGetter(string property, out Type propertyType)
            {
                var entry = _table[property];
                propertyType = entry.PropertyInfo.PropertyType;
                return entry.Getter;
            }

            public PropertyGetter GetPropertyGetter(string property)
            {
                return _table[property].Getter;
            }
            public object GetPropertyValue(string property, T instance)
            {
                return _table[property].Getter(instance);
            }

            public Type GetPropertyType(string property)
            {
                return _table[property].PropertyInfo.PropertyType;
            }

            /// <summary>
            /// For an interface, properties of all inherited interfaces are gathered as well,
            /// because GetProperties on an interface type does not return inherited members.
            /// A property that an interface declares again over a base interface (IPatientModel's Guid over
            /// IIdentifyable's) is taken once, in the interface's own declaration.
            /// </summary>
            private static IDictionary<string, TableEntry> BuildPropertyTable(Type type)
            {
                // Append places the interface itself after its bases, and GroupBy keeps source
                // order inside each group, so Last() picks the interface's own declaration when a
                // name repeats. For a class, ToDictionary throws ArgumentException if two returned
                // properties share a name.
                return type
                    .IsInterface 
                    ? type.GetInterfaces().Append(type).SelectMany(i => i.GetProperties()).GroupBy(prop => prop.Name).Select(props => props.Last()).ToDictionary(prop => prop.Name, prop =>
                        new TableEntry
                        {
                            Getter = CompileGetter(type, prop),
                            PropertyInfo = prop
                        }) 
                    : type.GetProperties().ToDictionary(prop => prop.Name, prop => new TableEntry
                    {
                        Getter = CompileGetter(type, prop),
                        PropertyInfo = prop
                    });
            }
            
            /// <summary>
            /// Builds and compiles (T x) =&gt; (object)x.Property once per property.
            /// Expression.Convert boxes value-type results, and an object-typed property is
            /// returned without a conversion node.
            /// </summary>
            private static PropertyGetter CompileGetter(Type type, PropertyInfo propertyInfo)
            {
                var parameter = System.Linq.Expressions.Expression.Parameter(type);
                var propertyGet = System.Linq.Expressions.Expression.Property(parameter, propertyInfo);
                var convert = propertyGet.Type == typeof(object) ? (System.Linq.Expressions.Expression) propertyGet : System.Linq.Expressions.Expression.Convert(propertyGet, typeof(object));
                return System.Linq.Expressions.Expression.Lambda<PropertyGetter>(convert, parameter).Compile();
            }
        }

        /// <summary>
        /// Orders items by the keys of an OrderBy, in sequence, using CompareImpl with each key's
        /// declared property type.
        /// </summary>
        private class QueryComparer<T> : IComparer<T>
        {
            private OrderBy _orderBy;
            private CompareInfo _compareInfo;
            private CompareOptions _compareOptions;
            private PropertyTable<T> _table;

            public QueryComparer(OrderBy orderBy, CompareInfo compareInfo, CompareOptions compareOptions, PropertyTable<T> table)
            {
                _orderBy = orderBy;
                _compareInfo = compareInfo;
                _compareOptions = compareOptions;
                _table = table;
            }

            /// <summary>
            /// Keys are tried in order, and once one gives a nonzero result the later keys are
            /// skipped, so the first differing key decides. Example: keys LastName ascending then
            /// Age descending, items ("Ng", 30) and ("Ng", 40). The names tie at 0, the ages give
            /// -1, which is negated to 1, so the first item sorts after the second. With no keys
            /// the result is 0.
            /// </summary>
            public int Compare(T elementA, T elementB)
            {
                int value = 0;

                foreach (var element in _orderBy.OrderByElements)
                {
                    if (value != 0)
                        continue;

                    var getter = _table.GetPropertyGetter(element.PropertyName, out var type);
                    
                    var propertyA = getter(elementA);
                    var propertyB = getter(elementB);
                    
                    value = CompareImpl(propertyA, propertyB, type, _compareInfo, _compareOptions);

                    if (element.OrderDirection == QueryOrderType.Descending)
                        value *= -1;
                }
                
                return value;
            }
            
            /// <summary>
            /// Picks a rule by declared type: strings by culture comparison, equal values
            /// (including two nulls) as 0, DateTime? with null before any date, IComparable types
            /// by CompareTo, and anything else by a dynamic greater-than. CompareTo receives valueB
            /// as it is, so it must have the same runtime type; for example,
            /// Int32.CompareTo(object) throws ArgumentException for a boxed long.
            /// </summary>
            public static int CompareImpl(object valueA, object valueB, Type type, CompareInfo compareInfo, CompareOptions compareOptions)
            {
                if (type == typeof(string))
                {
                    // This runs before Equals so that culture and options decide equality; with
                    // IgnoreCase, "abc" and "ABC" compare as 0.
                    return compareInfo.Compare((string)valueA, (string)valueB, compareOptions);
                }

                // After this check the DateTime? branch only sees unequal pairs, so when both
                // dates have values, -1 means strictly earlier.
                if (Equals(valueA, valueB))
                {
                    return 0;
                }

                if (type == typeof(DateTime?))
                {
                    var dateTimeA = (DateTime?)valueA;
                    var dateTimeB = (DateTime?)valueB;

                    if (dateTimeA != null)
                    {
                        if (dateTimeB == null)
                        {
                            return 1;
                        }

                        if (dateTimeA.Value > dateTimeB.Value)
                        {
                            return 1;
                        }

                        return -1;
                    }
                    else
                    {
                        if (dateTimeB != null)
                        {
                            return -1;
                        }
                        else
                        {
                            return 0;
                        }
                    }
                }

                // Nullable types such as int? do not implement IComparable, so they fall through
                // to the dynamic comparison below.
                if (typeof(IComparable).IsAssignableFrom(type))
                {
                    return ((IComparable)valueA).CompareTo((IComparable)valueB);
                }
                
                // The dynamic > is resolved at run time on the boxed values. Equal values have
                // already returned 0, so a false result is read as less and gives -1.
                if ((dynamic)valueA > (dynamic)valueB)
                {
                    return 1;
                }

                return -1;
            }
        }

        /// <summary>
        /// OR rule: true if any element or any sub-list matches, so an Or list with no elements and
        /// no sub-lists matches nothing. Any stops at the first matching element, and the || skips
        /// further sub-lists once match is true.
        /// </summary>
        private static bool IsOrQueryListMatching<T>(T item, QueryList queryList, CompareInfo compareInfo, CompareOptions compareOptions, PropertyTable<T> table)
        {
            bool match = ((IEnumerable<IQueryElement>)queryList.QueryElements).Any(
                element => IsQueryElementMatching(item, element, compareInfo, compareOptions, table));

            foreach (IQueryList subQueryList in queryList.SubQueryLists)
            {
                match = match || IsQueryListMatching(item, subQueryList, compareInfo, compareOptions, table);
            }
            
            return match;
        }
        
        /// <summary>
        /// AND rule: every element and every sub-list must match, so an empty And list matches
        /// every item. All stops at the first failing element, and the &amp;&amp; skips the
        /// remaining sub-lists.
        /// </summary>
        private static bool IsAndQueryListMatching<T>(T item, QueryList queryList, CompareInfo compareInfo, CompareOptions compareOptions, PropertyTable<T> table)
        {
            bool match = ((IEnumerable<IQueryElement>)queryList.QueryElements).All(
                element => IsQueryElementMatching(item, element, compareInfo, compareOptions, table));

            foreach (IQueryList subQueryList in queryList.SubQueryLists)
            {
                match = match && IsQueryListMatching(item, subQueryList, compareInfo, compareOptions, table);
            }
            
            return match;
        }

        /// <summary>
        /// Dispatches on the list's runtime type. Any other IQueryList, or null, throws
        /// NotSupportedException; for null the type name in the message is empty.
        /// </summary>
        private static bool IsQueryListMatching<T>(T item, IQueryList queryList, CompareInfo compareInfo, CompareOptions compareOptions, PropertyTable<T> table)
        {
            switch (queryList)
            {
                case AndQueryList newQueryList:
                {
                    return IsAndQueryListMatching(item, newQueryList, compareInfo, compareOptions, table);
                }
                case OrQueryList newQueryList:
                {
                    return IsOrQueryListMatching(item, newQueryList, compareInfo, compareOptions, table);
                }
                default:
                {
                    throw new NotSupportedException($"Unsupported query type: '{queryList?.GetType()}'");
                }
            }
        }
        
        /// <summary>
        /// Reads the item's property value once, then fetches its declared type, which the local
        /// CompareValues captures. Non-string Eq, NotEq and In use object.Equals, so the parameter
        /// must match the property's runtime type: a boxed int 5 does not equal a boxed long 5.
        /// </summary>
        private static bool IsQueryElementMatching<T>(T item, IQueryElement queryElement, CompareInfo compareInfo, CompareOptions compareOptions, PropertyTable<T> table)
        {
            string property = queryElement.Key;
            object value = table.GetPropertyValue(property, item);
            var parameter = queryElement.Value;

            Type type = null;
            
            table.GetPropertyGetter(property, out type);

            switch (queryElement.Operator)
            {
                case QueryOperator.Eq:
                {
                    // String equality goes through CompareInfo, so options such as IgnoreCase or
                    // IgnoreNonSpace apply.
                    if (type == typeof(string))
                        return StringEquals((string)value, (string)parameter);

                    return Equals(value, parameter);
                }

                case QueryOperator.NotEq:
                {
                    if (type == typeof(string))
                        return !StringEquals((string)value, (string)parameter);

                    return !Equals(value, parameter);
                }

                case QueryOperator.Like:
                    // Casts the value to string, so Like applies only to string properties. A null
                    // value or pattern becomes empty, so a null value matches "" or "%".
                    return Like((string)value ?? String.Empty, (string)parameter ?? string.Empty, compareInfo, compareOptions);

                case QueryOperator.In:
                {
                    // The parameter must be enumerable. Each item is compared using the same rule
                    // as Eq, and the first equal item returns true, so an empty collection never
                    // matches.
                    foreach (var paramItem in (IEnumerable)parameter)
                    {
                        if (type == typeof(string))
                        {
                            if (StringEquals((string)value, (string)paramItem))
                                return true;
                        }
                        else
                        {
                            if (Equals(value, paramItem))
                                return true;
                        }
                    }
                    
                    return false;
                }

                case QueryOperator.Between:
                {
                    // The parameter must be an ICollection with at least two items: the first is
                    // the lower bound and the second the upper, both inclusive, and any further
                    // items are ignored. Example: value 20 with bounds 10 and 20 gives 1 >= 0 and
                    // 0 <= 0, so it matches.
                    var paramItems = ((ICollection)parameter).Cast<object>().ToArray();
                    var leftParam = paramItems[0];
                    var rightParam = paramItems[1];
                    
                    return CompareValues(value, leftParam) >= 0 && CompareValues(value, rightParam) <= 0;
                }

                case QueryOperator.Gt:
                    return CompareValues(value, parameter) > 0;

                case QueryOperator.Lt:
                    return CompareValues(value, parameter) < 0;

                case QueryOperator.Ge:
                    return CompareValues(value, parameter) >= 0;

                case QueryOperator.Le:
                    return CompareValues(value, parameter) <= 0;

                case QueryOperator.Default:
                    throw new InvalidOperationException("Query operator 'Default' is invalid");
                    
                default:
                    throw new NotSupportedException($"Query operator '{queryElement.Operator}' is not supported");
            }

            bool StringEquals(string strA, string strB)
            {
                return compareInfo.Compare(strA, strB, compareOptions) == 0;
            }
            
            // Uses the property's declared type, not the parameter's, to choose the comparison
            // rule.
            int CompareValues(object valueA, object valueB)
            {
                return QueryComparer<T>.CompareImpl(valueA, valueB, type, compareInfo, compareOptions);
            }
        }

        /// <summary>
        /// LIKE comparison implementation ("%" any sequence, "_" single character, "[...]" character set or range, "[^...]" negated set).
        /// </summary>
        internal static bool Like(string source, string pattern, CompareInfo compareInfo, CompareOptions compareOptions)
        {
            // Both navigators start at offset 0, and the private overload moves them as it
            // matches.
            return Like(new StringNavigator(source), new StringNavigator(pattern), compareInfo, compareOptions);
        }

        /// <summary>
        /// Walks the pattern left to right while consuming the source, and returns true only when
        /// both end together. A "%" recurses on copied navigators, so a failed attempt leaves the
        /// caller's positions unchanged. Literal and set comparisons also try two-character
        /// sequences on either side, so a culture that compares one character equal to two, as in
        /// the ß case below, can still match.
        /// </summary>
        private static bool Like(StringNavigator source, StringNavigator pattern, CompareInfo compareInfo, CompareOptions compareOptions)
        {
            while (!pattern.IsEnd)
            {
                char patternChar = pattern.Peek();

                if (patternChar == '%')
                {
                    pattern.Seek(1);

                    // Tries the rest of the pattern at each source position up to the last
                    // character. If none succeeds, the source is left at its end and the loop goes
                    // on with the remaining pattern against an empty source. This is how a
                    // trailing % matches: "abc" LIKE "a%" fails at "bc" and at "c", then the empty
                    // remaining pattern meets the ended source and returns true.
                    while (!source.IsEnd)
                    {
                        if (Like(new StringNavigator(source), new StringNavigator(pattern), compareInfo, compareOptions))
                            return true;

                        source.Seek(1);
                    }

                    continue;
                }

                if (patternChar == '_')
                {
                    pattern.Seek(1);

                    if (source.IsEnd)
                        return false;

                    source.Seek(1);
                    continue;
                }

                // ReadUntil leaves the pattern on the closing bracket, which the second Seek
                // skips; with no closing bracket, the set runs to the pattern's end and the Seek
                // is clamped. An empty set, as in "[]" or "[^]", never matches, because nothing
                // below sets match.
                if (patternChar == '[')
                {
                    pattern.Seek(1);
                    var set = new StringNavigator(pattern.ReadUntil(']'));
                    var negate = false;
                    var match = false;
                    pattern.Seek(1);

                    if (set.Peek() == '^')
                    {
                        negate = true;
                        set.Seek(1);
                    }

                    // A non-empty set needs one source character, so an ended source fails before
                    // any comparison.
                    if (set.RemainingLength > 0 && source.IsEnd)
                        return false;

                    // Only exactly three characters with a hyphen in the middle form a range. The
                    // check runs after ^ is stripped, so "[^a-c]" is a negated range, while
                    // "[a-cx]" is treated as the four literal characters a, -, c and x.
                    if (set.RemainingLength == 3 && set.PeekAt(1) == '-')
                    {
                        string lower = set.PeekAt(0).ToString();
                        string upper = set.PeekAt(2).ToString();
                        string current = source.Peek(1);

                        // When the culture equates ß with "ss", ß is range-checked as "s", so
                        // "[r-t]" matches "ß".
                        if (current == "ß" && compareInfo.Compare(current, "ss", compareOptions) == 0)
                            current = "s";

                        if (compareInfo.Compare(current, lower, compareOptions) < 0 || compareInfo.Compare(current, upper, compareOptions) > 0)
                            match = negate;
                        else
                            match = !negate;

                        if (!match)
                            return false;

                        source.Seek(1);
                        continue;
                    }

                    // Each set character is compared with one source character and with two source
                    // characters, and the next two set characters are compared with one source
                    // character. A hit consumes as many source characters as it matched. In a
                    // negated set a hit fails at once; otherwise any miss sets match, and one
                    // source character is consumed after the loop, so "[^ab]" against "c" consumes
                    // c.
                    while (!set.IsEnd)
                    {
                        if (compareInfo.Compare(source.Peek(1), set.Peek(1), compareOptions) == 0)
                        {
                            if (negate)
                                return false;

                            source.Seek(1);
                            match = true;
                            break;
                        }

                        if (compareInfo.Compare(source.Peek(2), set.Peek(1), compareOptions) == 0)
                        {
                            if (negate)
                                return false;

                            source.Seek(2);
                            match = true;
                            break;
                        }

                        if (compareInfo.Compare(source.Peek(1), set.Peek(2), compareOptions) == 0)
                        {
                            if (negate)
                                return false;

                            source.Seek(1);
                            match = true;
                            break;
                        }

                        set.Seek(1);

                        if (negate)
                            match = true;
                    }

                    if (negate && match)
                        source.Seek(1);

                    if (!match)
                        return false;

                    continue;
                }

                // Same three tries as the set loop: one to one, two source characters to one
                // pattern character, then one to two. Each position advances by what it matched.
                if (compareInfo.Compare(source.Peek(1), pattern.Peek(1), compareOptions) == 0)
                {
                    source.Seek(1);
                    pattern.Seek(1);
                    continue;
                }

                if (compareInfo.Compare(source.Peek(2), pattern.Peek(1), compareOptions) == 0)
                {
                    source.Seek(2);
                    pattern.Seek(1);
                    continue;
                }

                if (compareInfo.Compare(source.Peek(1), pattern.Peek(2), compareOptions) == 0)
                {
                    source.Seek(1);
                    pattern.Seek(2);
                    continue;
                }

                return false;
            }

            return source.IsEnd;
        }

        /// <summary>
        /// Read cursor over a string. Copying one duplicates the offset, so backtracking in Like
        /// works on a separate cursor.
        /// </summary>
        private class StringNavigator
        {
            private readonly string _source;

            /// <summary>
            /// Offset that navigator has been progressed on.
            /// </summary>
            private int _offset;

            public StringNavigator(string source)
            {
                _source = source;
            }

            public StringNavigator(StringNavigator source)
            {
                _source = source._source;
                _offset = source._offset;
            }

            /// <summary>
            /// Move navigator forward (or backward) by a specified number of values.
            /// </summary>
            /// <param name="delta">Number of values to move (positive for forward, negative for backward).</param>
            public void Seek(int delta)
            {
                // Clamps the new offset to the range from 0 to the string's length, so seeking
                // past either end stops there.
                int index = _offset + delta;
                if (index < 0)
                {
                    _offset = 0;
                }
                else
                {
                    if (index > _source.Length)
                        index = _source.Length;

                    if (index != _offset)
                    {
                        _offset = index;
                    }
                }
            }

            /// <summary>
            /// Peek at the next value in the source stream without modifying the stream.
            /// </summary>
            /// <returns>The next value, or '\0' at the end.</returns> 
            public char Peek()
            {
                if (IsEnd)
                {
                    return char.MinValue;
                }

                return _source[_offset];
            }

            /// <summary>
            /// Peek at subsequent values in the source stream without modifying the stream.
            /// </summary>
            /// <param name="count">Maximum number of elements to read.</param>
            /// <returns>The next values as string.</returns> 
            public string Peek(int count)
            {
                // Returns fewer than count characters near the end, and an empty string at the
                // end.
                return _source.Substring(_offset, Math.Min(count, RemainingLength));
            }

            /// <summary>
            /// Peek at subsequent value in the source stream at a certain distance without modifying the stream.
            /// </summary>
            /// <param name="index">Distance from the current position.</param>
            /// <returns>The requested value, or '\0' beyond the end.</returns> 
            public char PeekAt(int index)
            {
                if (index >= RemainingLength)
                {
                    return char.MinValue;
                }

                return _source[_offset + index];
            }

            /// <summary>
            /// Returns the text before the next chr and leaves the offset on chr itself. Without
            /// chr it returns the rest and moves to the end; at the end it returns an empty string.
            /// The loop body always returns on its first pass.
            /// </summary>
            public string ReadUntil(char chr)
            {
                string s = null;
                while (true)
                {
                    if (IsEnd)
                    {
                        return string.Empty;
                    }

                    int length = _source.Substring(_offset).IndexOf(chr);
                    if (length < 0)
                    {
                        s = _source.Substring(_offset);
                    }
                    else
                    {
                        s = _source.Substring(_offset, length);
                    }

                    _offset += s.Length;

                    return s;
                }
            }

            public int RemainingLength
            {
                get { return _source.Length - _offset; }
            }

            public bool IsEnd => _offset == _source.Length;

            public override string ToString()
            {
                return _source.Substring(_offset) ?? "";
            }
        }
    }
}
