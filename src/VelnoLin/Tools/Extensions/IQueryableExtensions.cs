using System;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

namespace VelnoLin.Tools.Extensions
{
    public static class IQueryableExtensions
    {
        /// <summary>
        /// Gets a member's type by it's name without using reflection.
        /// </summary>
        /// <typeparam name="TSource"><see cref="Type"/></typeparam>
        /// <param name="memberName"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><paramref name="memberName"/> is <see langword="null"/>.</exception>
        public static Type GetMemberTypeByName<TSource>(string memberName)
        {
            // Whitespace-only names are also rejected with ArgumentNullException.
            if (string.IsNullOrWhiteSpace(memberName))
                throw new ArgumentNullException(nameof(memberName));

            var sensorParameter = Expression.Parameter(typeof(TSource));

            // Throws ArgumentException when TSource has no property or field with this name.
            var sensorMemberExpression = Expression.PropertyOrField(sensorParameter, memberName);

            return sensorMemberExpression.Type;
        }

        /// <summary>
        /// Optional helper for groupings: Converts <paramref name="source"/> by a memberName that is a nullable <see cref="DateTime"/>.
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <param name="source"><see cref="IQueryable{T}"/></param>
        /// <param name="memberName">Name of the member that holds a nullable <see cref="DateTime"/>.</param>
        /// <exception cref="ArgumentNullException"><paramref name="source"/> is <see langword="null"/>.</exception>
        /// <returns></returns>
        public static IQueryable<System.Linq.IGrouping<int?, TSource>> GroupByNullableDateTimeYearMember<TSource>(
            this IQueryable<TSource> source,
            string memberName)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            var parameter = Expression.Parameter(typeof(TSource));

            // A null or unknown memberName throws here, before any query is built.
            var dtNullableMemberExpression = Expression.PropertyOrField(parameter, memberName);

            var dtNullableMemberValueYearExpression = Expression.PropertyOrField(
                Expression.PropertyOrField(dtNullableMemberExpression, nameof(Nullable<DateTime>.Value)),
                nameof(DateTime.Year));

            // The null test comes first so rows without a value fall into a group with a null key
            // instead of reading Value.
            var dtConditionalExpression = Expression.Condition(
                Expression.Equal(dtNullableMemberExpression, Expression.Constant(null, typeof(Nullable<DateTime>))),
                Expression.Constant(null, typeof(Nullable<int>)),
                Expression.Convert(dtNullableMemberValueYearExpression, typeof(int?)));

            var dtConditdtionLambdaExression = Expression.Lambda(dtConditionalExpression, parameter);

            // Building the call on Queryable.GroupBy keeps grouping inside the provider's query
            // instead of pulling rows into memory.
            var method = Expression.Call(
                typeof(Queryable), nameof(Queryable.GroupBy),
                new Type[] { typeof(TSource), typeof(int?) },
                source.Expression, dtConditdtionLambdaExression);

            return source.Provider.CreateQuery<IGrouping<int?, TSource>>(method);
        }


        /// <summary>
        /// Optional helper for groupings: Converts <paramref name="source"/> by a memberName that is a <see cref="DateTime"/>.
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <param name="source"><see cref="IQueryable{T}"/></param>
        /// <param name="memberName">Name of the member that holds a <see cref="DateTime"/>.</param>
        /// <exception cref="ArgumentNullException"><paramref name="source"/> is <see langword="null"/>.</exception>
        /// <returns></returns>
        public static IQueryable<IGrouping<int, TSource>> GroupByDateTimeYearMember<TSource>(
            this IQueryable<TSource> source,
            string memberName)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            var parameter = Expression.Parameter(typeof(TSource));

            var dtMemberExpression = Expression.PropertyOrField(parameter, memberName);

            // The member must be a plain DateTime; a nullable one fails here because DateTime? has
            // no Year member.
            var dtMemberValueYearExpression = Expression.PropertyOrField(dtMemberExpression, nameof(DateTime.Year));

            var dtConditdtionLambdaExression = Expression.Lambda(dtMemberValueYearExpression, parameter);

            var method = Expression.Call(
                typeof(Queryable), nameof(Queryable.GroupBy),
                new Type[] { typeof(TSource), typeof(int) },
                source.Expression, dtConditdtionLambdaExression);

            return source.Provider.CreateQuery<IGrouping<int, TSource>>(method);
        }

        /// <summary>
        /// Optional helper for groupings: Converts <paramref name="source"/> by a string memberName and an accompaning <paramref name="methodCallLambda"/>.
        /// </summary>
        /// <param name="source"><see cref="IQueryable{T}"/></param>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="methodCallLambda">An expression for the member, like: x=>.ToUpper() or x=>.Substring(start, length) for example.</param>
        /// <exception cref="ArgumentNullException"><paramref name="source"/> is <see langword="null"/> -OR- <paramref name="methodCallLambda"/> is <see langword="null"/>.</exception>
        /// <exception cref="NotSupportedException"><paramref name="methodCallLambda"/> is not a <see cref="MethodCallExpression"/>.</exception>
        /// <returns></returns>
        public static IQueryable<System.Linq.IGrouping<string, TSource>> GroupByStringMember<TSource>(
            this IQueryable<TSource> source,
            string memberName,
            Expression<Func<string, string>> methodCallLambda)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            if (methodCallLambda == null)
                throw new ArgumentNullException(nameof(methodCallLambda));

            // The whole body is kept, so in x => x.Trim().ToUpper() both calls are applied.
            if (!(methodCallLambda.Body is MethodCallExpression methodCallExpression))
                throw new NotSupportedException($"'{nameof(methodCallLambda)}' is expected to be a {nameof(MethodCallExpression)}.");

            var parameter = Expression.Parameter(typeof(TSource));

            var memberExpression = Expression.PropertyOrField(parameter, memberName);

            // Every use of the lambda's own parameter, including inside arguments, is replaced by
            // the member.
            var callExpression = new ParameterReplacer(methodCallLambda.Parameters[0], memberExpression)
                .Visit(methodCallExpression);

            var conditdtionLambdaExression = Expression.Lambda(callExpression, parameter);

            var method = Expression.Call(
                typeof(Queryable), nameof(Queryable.GroupBy),
                new Type[] { typeof(TSource), typeof(string) },
                source.Expression, conditdtionLambdaExression);

            return source.Provider.CreateQuery<IGrouping<string, TSource>>(method);
        }

        /// <summary>
        /// Optional helper: Converts <paramref name="source"/> to an ordered query where order direction is determined by <paramref name="descending"/>.
        /// </summary>
        /// <param name="source"><see cref="IQueryable{T}"/></param>
        /// <param name="keySelector"><see cref="Expression"/> of the key to order by.</param>
        /// <param name="descending"><see langword="true"/> for descending order - <see langword="false"/> for ascending order.</param>
        /// <exception cref="ArgumentNullException"><paramref name="source"/> is <see langword="null"/> -OR- <paramref name="keySelector"/> is <see langword="null"/>.</exception>
        public static IOrderedQueryable<TSource> OrderBy<TSource, TKey>(
            this IQueryable<TSource> source,
            Expression<Func<TSource, TKey>> keySelector,
            bool descending)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            if (keySelector == null)
                throw new ArgumentNullException(nameof(keySelector));

            var callExpression = CreateOrderByMethodCallExpressionFor<TSource>(
                source.Expression, keySelector, descending);

            // The cast holds because the OrderBy or ThenBy call built below makes the provider
            // return an ordered query.
            return (IOrderedQueryable<TSource>)source.Provider.CreateQuery<TSource>(callExpression);
        }

        /// <summary>
        /// Creates an expression containing the method call <paramref name="sourceExpression"/> and <paramref name="keySelector"/> with the order direction determined by <paramref name="descending"/>.
        /// </summary>
        /// <typeparam name="TSource"><see cref="Type"/></typeparam>
        /// <param name="sourceExpression"></param>
        /// <param name="keySelector"></param>
        /// <param name="descending"><see langword="true"/> for descending order - <see langword="false"/> for ascending order.</param>
        /// <returns></returns>
        /// <example><code lang="C#">
        /// CreateOrderByMethodCallExpressionFor(sourceExpression, Expression.Lambda(propertyExpression), true);
        /// </code></example> 
        public static Expression CreateOrderByMethodCallExpressionFor<TSource>(
            Expression sourceExpression,
            LambdaExpression keySelector,
            bool descending)
        {
            // ThenBy is chosen only when the expression's static type is exactly
            // IOrderedQueryable<TSource>; an ordered query typed differently is ordered again from
            // scratch with OrderBy.
            var methodName = new StringBuilder()
                .Append(sourceExpression.Type == typeof(IOrderedQueryable<TSource>) ? nameof(Queryable.ThenBy) : nameof(Queryable.OrderBy))
                .Append(descending ? "Descending" : string.Empty)
                .ToString();

            // Quoting keeps the key selector as an expression tree so the provider can translate
            // it.
            return Expression.Call(typeof(Queryable), methodName,
                new Type[] { typeof(TSource), keySelector.ReturnType },
                sourceExpression, Expression.Quote(keySelector));
        }

        private sealed class ParameterReplacer : ExpressionVisitor
        {
            private readonly ParameterExpression _from;
            private readonly Expression _to;

            public ParameterReplacer(ParameterExpression from, Expression to)
            {
                _from = from;
                _to = to;
            }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                return node == _from ? _to : base.VisitParameter(node);
            }
        }
    }
}
