using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using NHibernate.Linq;
using VelnoLin.Tools.Extensions.Query.Contracts;

namespace VelnoLin.Tools.Extensions.Query.Queryable
{
    /// <summary>
    /// Applies a query list to a LINQ queryable, as the criteria of the data repository apply it to a search: the
    /// elements and sub lists of an And list must all match, of an Or list one must; a dotted key ("A.B") reads a
    /// related property. The order of the list's OrderBy elements is applied by <see cref="OrderBy{T}"/>.
    /// </summary>
    public static class QueryListQueryableExtensions
    {
        /// <summary>
        /// Filters the source by the query list; a list without elements and sub lists filters nothing.
        /// </summary>
        public static IQueryable<T> Where<T>(this IQueryable<T> source, IQueryList query)
        {
            if (query == null) return source;

            var parameter = Expression.Parameter(typeof(T), "entity");
            var body = CreateJunction(parameter, query);
            return body == null ? source : System.Linq.Queryable.Where(source, Expression.Lambda<Func<T, bool>>(body, parameter));
        }

        /// <summary>
        /// Orders the source by the OrderBy elements of the query list, the first element first; without any the
        /// source is returned as it is.
        /// </summary>
        public static IQueryable<T> OrderBy<T>(this IQueryable<T> source, IQueryList query)
        {
            var elements = query?.QueryOrderDirection?.OrderByElements;
            if (elements == null) return source;

            var first = true;
            foreach (var element in elements.Where(element => !string.IsNullOrEmpty(element.PropertyName)))
            {
                var parameter = Expression.Parameter(typeof(T), "entity");
                var property = PropertyOf(parameter, element.PropertyName);
                var descending = element.OrderDirection == QueryOrderType.Descending;
                var method = first ? (descending ? "OrderByDescending" : "OrderBy") : (descending ? "ThenByDescending" : "ThenBy");
                source = source.Provider.CreateQuery<T>(Expression.Call(typeof(System.Linq.Queryable), method, new[] { typeof(T), property.Type },
                    source.Expression, Expression.Quote(Expression.Lambda(property, parameter))));
                first = false;
            }

            return source;
        }

        private static Expression CreateJunction(ParameterExpression parameter, IQueryList query)
        {
            var parts = query.QueryElements.Select(element => CreateRestriction(parameter, element))
                .Concat(query.SubQueryLists.Select(subQuery => CreateJunction(parameter, subQuery)))
                .Where(part => part != null)
                .ToList();
            if (parts.Count == 0) return null;

            return query.QueryType == QueryListType.Or ? parts.Aggregate(Expression.OrElse) : parts.Aggregate(Expression.AndAlso);
        }

        private static Expression CreateRestriction(ParameterExpression parameter, IQueryElement element)
        {
            var property = PropertyOf(parameter, element.Key);
            var value = element.Value;

            // A null value tests for null, or for not null with NotEq, whatever the operator.
            if (value == null)
            {
                var nullConstant = Expression.Constant(null, property.Type);
                return element.Operator == QueryOperator.NotEq ? Expression.NotEqual(property, nullConstant) : Expression.Equal(property, nullConstant);
            }

            switch (element.Operator)
            {
                case QueryOperator.Eq:
                case QueryOperator.Default:
                    return Expression.Equal(property, ConstantOf(value, property.Type));
                case QueryOperator.NotEq:
                    return Expression.NotEqual(property, ConstantOf(value, property.Type));
                case QueryOperator.Lt:
                    return Compare(Expression.LessThan, property, value);
                case QueryOperator.Le:
                    return Compare(Expression.LessThanOrEqual, property, value);
                case QueryOperator.Gt:
                    return Compare(Expression.GreaterThan, property, value);
                case QueryOperator.Ge:
                    return Compare(Expression.GreaterThanOrEqual, property, value);
                case QueryOperator.Like:
                    return Expression.Call(typeof(SqlMethods), nameof(SqlMethods.Like), null, property, Expression.Constant(value.ToString()));
                case QueryOperator.In:
                    return In(property, (IEnumerable)value);
                case QueryOperator.Between:
                    var bounds = ((IEnumerable)value).Cast<object>().ToList();
                    return Expression.AndAlso(Compare(Expression.GreaterThanOrEqual, property, bounds[0]), Compare(Expression.LessThanOrEqual, property, bounds[1]));
                default:
                    throw new NotSupportedException($"The query operator {element.Operator} is not supported on a queryable.");
            }
        }

        private static Expression Compare(Func<Expression, Expression, BinaryExpression> comparison, Expression property, object value)
        {
            // Strings compare through String.Compare, which the LINQ providers translate into the SQL comparison.
            if (property.Type == typeof(string))
            {
                var compare = Expression.Call(typeof(string), nameof(string.Compare), null, property, Expression.Constant(value.ToString()));
                return comparison(compare, Expression.Constant(0));
            }

            return comparison(property, ConstantOf(value, property.Type));
        }

        private static Expression In(Expression property, IEnumerable values)
        {
            var itemType = property.Type;
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
            foreach (var value in values)
            {
                list.Add(ConvertTo(value, itemType));
            }

            return Expression.Call(typeof(Enumerable), nameof(Enumerable.Contains), new[] { itemType }, Expression.Constant(list), property);
        }

        private static Expression PropertyOf(Expression parameter, string key)
        {
            return key.Split('.').Aggregate(parameter, Expression.PropertyOrField);
        }

        private static Expression ConstantOf(object value, Type type)
        {
            return Expression.Constant(ConvertTo(value, type), type);
        }

        private static object ConvertTo(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;

            var target = System.Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsEnum)
            {
                return value is string name ? Enum.Parse(target, name) : Enum.ToObject(target, value);
            }

            if (target == typeof(Guid) && value is string guid)
            {
                return Guid.Parse(guid);
            }

            return System.Convert.ChangeType(value, target);
        }
    }
}
