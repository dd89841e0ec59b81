using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using NHibernate;
using NHibernate.Engine;
using NHibernate.Hql.Ast.ANTLR;
using NHibernate.Hql.Ast.ANTLR.Tree;
using NHibernate.Linq;
using NHibernate.Transform;
using NHibernate.Type;
using VelnoLin.Data.Management.Contracts;

namespace VelnoLin.Data.Management.NHibernate.Query.RowNumber
{
    /// <summary>
    /// Wraps a sorted window query in a ROW_NUMBER() select, so each row gets its position before
    /// the filter removes rows.
    /// </summary>
    internal static class RowNumberQueryProvider
    {
        /// <summary>
        /// Execute the query provided, returning a list of elements with associated row numbers.
        /// </summary>
        /// <typeparam name="TQueryEntity">Type of the database query.</typeparam>
        /// <typeparam name="TResultEntity">Type of the result.</typeparam>
        /// <param name="session">Session to execute query on.</param>
        /// <param name="windowQuery">Query to sort results by.</param>
        /// <param name="windowFilter">Final exclusion criteria before selecting results.</param>
        /// <param name="includeEntity">Should result entity be returned along with row number.</param>
        /// <param name="cancellationToken"></param>
        public static Task<IEnumerable<IRowNumberEntity<TResultEntity>>> QueryRowNumberAsync<TQueryEntity, TResultEntity>(ISession session, Func<IQueryable<TQueryEntity>, IOrderedQueryable<TQueryEntity>> windowQuery, Expression<Func<TQueryEntity, bool>> windowFilter, bool includeEntity, CancellationToken cancellationToken)
        {
            // Getting the session implementation first also serves as the null check on the
            // session.
            var sessionImp = session?.GetSessionImplementation() ?? throw new ArgumentNullException(nameof(session));

            var sqlQuery = BuildQuery(sessionImp, () => session.Query<TQueryEntity>(), session.CreateSQLQuery, windowQuery ?? throw new ArgumentNullException(nameof(windowQuery)), windowFilter ?? throw new ArgumentNullException(nameof(windowFilter)), includeEntity);

            // A null query means the window query had no order by, so no position can be given and
            // the result is empty.
            if (sqlQuery == null)
            {
                return Task.FromResult(Enumerable.Empty<IRowNumberEntity<TResultEntity>>());
            }

            return ExecuteQueryAsync<TResultEntity>(sqlQuery, sessionImp.Factory, cancellationToken);
        }

        /// <summary>
        /// Execute the query provided, returning a list of elements with associated row numbers.
        /// </summary>
        /// <typeparam name="TQueryEntity">Type of the database query.</typeparam>
        /// <typeparam name="TResultEntity">Type of the result.</typeparam>
        /// <param name="session">Session to execute query on.</param>
        /// <param name="windowQuery">Query to sort results by.</param>
        /// <param name="windowFilter">Final exclusion criteria before selecting results.</param>
        /// <param name="includeEntity">Should result entity be returned along with row number.</param>
        /// <param name="cancellationToken"></param>
        public static Task<IEnumerable<IRowNumberEntity<TResultEntity>>> QueryRowNumberAsync<TQueryEntity, TResultEntity>(IStatelessSession session, Func<IQueryable<TQueryEntity>, IOrderedQueryable<TQueryEntity>> windowQuery, Expression<Func<TQueryEntity, bool>> windowFilter, bool includeEntity, CancellationToken cancellationToken)
        {
            var sessionImp = session?.GetSessionImplementation() ?? throw new ArgumentNullException(nameof(session));

            var sqlQuery = BuildQuery(sessionImp, () => session.Query<TQueryEntity>(), session.CreateSQLQuery, windowQuery ?? throw new ArgumentNullException(nameof(windowQuery)), windowFilter ?? throw new ArgumentNullException(nameof(windowFilter)), includeEntity);

            // A null query means the window query had no order by, so no position can be given and
            // the result is empty.
            if (sqlQuery == null) //GitHub Issue#220
            {
                return Task.FromResult(Enumerable.Empty<IRowNumberEntity<TResultEntity>>());
            }

            return ExecuteQueryAsync<TResultEntity>(sqlQuery, sessionImp.Factory, cancellationToken);
        }

        /// <summary>
        /// Master query against the window table.
        /// </summary>
        internal static ISQLQuery BuildQuery<TQueryEntity>(ISessionImplementor sessionImp, Func<IQueryable<TQueryEntity>> createQueryable, Func<string, ISQLQuery> createSqlQuery, Func<IQueryable<TQueryEntity>, IOrderedQueryable<TQueryEntity>> windowQuery, Expression<Func<TQueryEntity, bool>> windowFilter, bool includeEntity)
        {
            var translatorFactory = new ASTQueryTranslatorFactory();

            // The window query is translated to SQL on its own so its column aliases and order by
            // can be taken from the text.
            var providerWindow = new NhLinqExpression(windowQuery(createQueryable()).Expression, sessionImp.Factory);

            var windowTranslator = (QueryTranslatorImpl)translatorFactory.CreateQueryTranslators(providerWindow, null, false, sessionImp.EnabledFilters, sessionImp.Factory)[0];

            var sql = windowTranslator.SQLString;
            var queryNode = (QueryNode)windowTranslator.SqlAST;

            //Extract out the property names and aliases from the column list.
            var windowMap = sql.Substring(sql.IndexOf("select", StringComparison.InvariantCultureIgnoreCase) + "select".Length, (sql.IndexOf("from", StringComparison.InvariantCultureIgnoreCase) - "select".Length)).Split(',').Select(x =>
            {
                var pair = Regex.Split(x, @"\s[Aa][Ss]\s");
                return new KeyValuePair<string, string>(pair[0].Trim(), pair[1].Trim());
            }).ToDictionary(x => x.Key, x => x.Value);

            // The master query only supplies its where clause, which is later applied to the
            // numbered subquery.
            var providerMaster = new NhLinqExpression(createQueryable().Where(windowFilter).AsQueryable().Expression, sessionImp.Factory);
            var translatingVisitor = (QueryTranslatorImpl)translatorFactory.CreateQueryTranslators(providerMaster, null, false, sessionImp.EnabledFilters, sessionImp.Factory)[0];
            var masterSql = translatingVisitor.SQLString;

            //Find where the order by clause is (will appear after the last where clause, so have to work backwards).
            var whereClause = queryNode.WhereClause;
            IASTNode startOrderBy = null;
            IASTNode endOrderBy = null;

            // The order by node is looked for among the siblings after the where node. The first
            // sibling after it marks where the order by text ends.
            for (IASTNode node = whereClause; node != null; node = node.NextSibling)
            {
                if (node.Text.ToLower().Contains("order by"))
                {
                    startOrderBy = node;
                }
                else if (startOrderBy != null)
                {
                    endOrderBy = node;
                    break;
                }
            }

            // If there isn't an order by clause, then just return no results. It's either up to the identity column to sort it out,
            // or there is no way to sort it (GitHub issue#220).
            if (startOrderBy == null)
            {
                return null;
            }

            // LastIndexOf is used because the order by comes after any earlier occurrence of the
            // same text in the query.
            var startIndex = sql.LastIndexOf(startOrderBy.Text, StringComparison.InvariantCultureIgnoreCase);
            // An end index of zero means the order by runs to the end of the SQL.
            var endIndex = endOrderBy?.Text != null ? sql.IndexOf(endOrderBy.Text, StringComparison.InvariantCultureIgnoreCase) : 0;

            //Extract out the order by clause so it can be used within the row_number ordering.
            var orderBy = endIndex > 0 ? sql.Substring(startIndex, endIndex - startIndex) : sql.Substring(startIndex);

            //Remove the orderby clause.
            sql = endIndex > 0 ? sql.Remove(startIndex, endIndex - startIndex) : sql.Remove(startIndex);

            // Only the first whole-word "select" is replaced, so a subselect inside the window SQL
            // does not get a row number column.
            sql = new Regex(@"\bselect\b", RegexOptions.IgnoreCase).Replace(sql, "select ROW_NUMBER() OVER(" + orderBy + ") as _RN_,", 1);

            //Extract out where statement of master query.
            var masterSqlWhereStart = masterSql.IndexOf("where", StringComparison.InvariantCultureIgnoreCase);
            // The master SQL must contain "where", or the index is -1 and Substring throws. The
            // filter is an Expression, so translation is expected to emit one.
            var masterSqlWhere = masterSql.Substring(masterSqlWhereStart);

            //Map property names to alias names.
            foreach (var kvp in windowMap)
            {
                // Column expressions are rewritten to outer aliases because the where clause now
                // runs against the "sub" derived table.
                masterSqlWhere = Regex.Replace(masterSqlWhere, @"(?<!\w)" + Regex.Escape(kvp.Key) + @"(?!\w)", m => "sub." + kvp.Value);
            }

            // Without the entity only _RN_ is selected, so the transformer receives one column and
            // leaves the entity as default.
            var what = includeEntity ? "*" : "sub._RN_";

            var rnSql = "select " + what + " from (" + sql + ") as sub " + masterSqlWhere + ";";

            // Window parameters come first, then master ones, because the window SQL sits before
            // the master where clause in rnSql.
            var parameters = providerWindow.ParameterValuesByName.Concat(providerMaster.ParameterValuesByName).ToList();

            //Add the parameter names, and also change the jigs to the new parameter names.
            var indexParams = new List<(string ParamName, object ParamValue)>();

            var i = 0;
            foreach (var kvp in parameters)
            {
                var name = string.Format($"p{i}");
                // Each '?' is replaced in text order by a named parameter p0, p1 and so on. A '?'
                // inside a string literal would be taken wrongly.
                var index = rnSql.IndexOf('?');
                rnSql = rnSql.Remove(index, 1).Insert(index, ":" + name);

                indexParams.Add((name, kvp.Value.Item1));

                i++;
            }

            var query = createSqlQuery(rnSql);

            foreach (var kvp in indexParams)
            {
                // Strings are IEnumerable but must stay single values. Other enumerables are bound
                // as lists for IN clauses.
                if (!(kvp.ParamValue is string) && kvp.ParamValue is IEnumerable l)
                {
                    query = (ISQLQuery)query.SetParameterList(kvp.ParamName, l);
                    continue;
                }

                query = (ISQLQuery)query.SetParameter(kvp.ParamName, kvp.ParamValue);
            }

            return query;
        }

        private static async Task<IEnumerable<IRowNumberEntity<TResultEntity>>> ExecuteQueryAsync<TResultEntity>(object sqlQuery, object sessionFactory, CancellationToken cancellationToken)
        {
            var query = (ISQLQuery)sqlQuery;
            var factoryImp = (ISessionFactory)sessionFactory;
            query = (ISQLQuery)query.SetResultTransformer(new RowNumberQueryResultTransformer<TResultEntity>(factoryImp));
            return await query.ListAsync<RowNumberEntity<TResultEntity>>(cancellationToken).ConfigureAwait(false);
        }
    }
}
