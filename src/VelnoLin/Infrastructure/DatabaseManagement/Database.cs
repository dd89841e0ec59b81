using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    /// <summary>
    ///     Database helper-class.
    /// </summary>
    /// <typeparam name="TConnection">The type of connection.</typeparam>
    /// <typeparam name="TCommand">The type of command.</typeparam>
    public class Database<TConnection, TCommand>
        where TConnection : DbConnection, new()
        where TCommand : DbCommand, new()
    {
        /// <summary>
        ///     Executes the statement.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="statement">The statement.</param>
        /// <returns>The amount of affected rows.</returns>
        public int Execute(string connectionString, string statement)
        {
            // Empty or whitespace-only input is rejected before any connection is created, so no
            // database round trip is made for it.
            Assertion.NotNullOrWhiteSpace(connectionString, () => connectionString);
            Assertion.NotNullOrWhiteSpace(statement, () => statement);

            // Every call opens its own connection and disposes it when the block ends. No
            // transaction or session state carries from one call to the next.
            using (var connection = new TConnection())
            {
                connection.ConnectionString = connectionString;
                connection.Open();

                using (var command = new TCommand())
                {
                    command.Connection = connection;
                    command.CommandText = statement;

                    // This returns the affected-row count reported by the provider. Statements
                    // that change no rows, such as a SELECT, typically report -1 rather than 0.
                    return command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        ///     Executes the statement.
        /// </summary>
        /// <typeparam name="TParam">The type of the paremeter.</typeparam>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="statement">The statement.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns>Amount of affected rows.</returns>
        public int Execute<TParam>(string connectionString, string statement, List<TParam> parameters)
            where TParam : DbParameter
        {
            Assertion.NotNullOrWhiteSpace(connectionString, () => connectionString);
            Assertion.NotNullOrWhiteSpace(statement, () => statement);
            // The list may be empty but not null, because ToArray is called on it below.
            Assertion.NotNull(parameters, () => parameters);

            using (var connection = new TConnection())
            {
                connection.ConnectionString = connectionString;
                connection.Open();

                using (var command = new TCommand())
                {
                    command.Connection = connection;
                    command.CommandText = statement;
                    // AddRange takes an array, so the list is copied into one. An empty list adds
                    // no parameters and is allowed; only a null list is rejected.
                    command.Parameters.AddRange(parameters.ToArray());

                    return command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        ///     Executes the statement asynchronous.
        /// </summary>
        /// <typeparam name="TParam">The type of the paremeter.</typeparam>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="statement">The statement.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns>Amount of affected rows.</returns>
        public async Task<int> ExecuteAsync<TParam>(string connectionString, string statement, CancellationToken cancellationToken, params TParam[] parameters)
            where TParam : DbParameter
        {
            Assertion.NotNullOrWhiteSpace(connectionString, () => connectionString);
            Assertion.NotNullOrWhiteSpace(statement, () => statement);
            // With params, a caller who passes no parameters gets an empty array. The assertion
            // fails only when null is passed explicitly.
            Assertion.NotNull(parameters, () => parameters);

            using (var connection = new TConnection())
            {
                connection.ConnectionString = connectionString;

                // ConfigureAwait(false) resumes off the caller's synchronization context. Without
                // it, a caller that blocks on the returned task from a UI or classic ASP.NET
                // thread could deadlock.
                await connection
                    .OpenAsync(cancellationToken)
                    .ConfigureAwait(false);

                using (var command = new TCommand())
                {
                    command.Connection = connection;
                    command.CommandText = statement;
                    command.Parameters.AddRange(parameters);

                    return await command
                        .ExecuteNonQueryAsync(cancellationToken)
                        .ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        ///     Retrieves the value.
        /// </summary>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="statement">The statement.</param>
        /// <param name="notFoundHandler">Handles the case where the value is not found.</param>
        /// <param name="isDbNullHandler">Handles the case where the value is DBNull.</param>
        /// <param name="unexpectedTypeHandler">Handles the case where the value is an unexpected type.</param>
        /// <returns>
        ///     The first column of the first row in the result set, cast to the correct type.
        /// </returns>
        public TResult RetrieveValue<TResult>(
            string connectionString, string statement,
            Func<TResult> notFoundHandler = null, Func<TResult> isDbNullHandler = null,
            Func<object, TResult> unexpectedTypeHandler = null)
        {
            Assertion.NotNullOrWhiteSpace(connectionString, () => connectionString);
            Assertion.NotNullOrWhiteSpace(statement, () => statement);

            // The default handlers throw, so a call without handlers either returns a TResult or
            // raises an exception. The statement text is captured so the message shows which query
            // failed. A handler passed in may return a fallback value instead.
            notFoundHandler = notFoundHandler ?? (() => { throw new InvalidOperationException($"Unable to retrieve value. Statement: {statement}."); });
            isDbNullHandler = isDbNullHandler ?? (() => { throw new InvalidOperationException($"Value in database is null. Statement: {statement}."); });
            // The handler is given the raw value so a caller can convert it, for example a long
            // into an int, rather than fail.
            unexpectedTypeHandler = unexpectedTypeHandler ?? ((r) => { throw new FenterixInvalidTypeException(typeof(TResult), r.GetType(), r, statement); });

            using (var connection = new TConnection())
            {
                connection.ConnectionString = connectionString;
                connection.Open();

                using (var command = new TCommand())
                {
                    command.Connection = connection;
                    command.CommandText = statement;

                    var value = command.ExecuteScalar();
                    // ExecuteScalar returns null when the statement yields no rows, and
                    // DBNull.Value when the first column of the first row is null. The two cases
                    // go to separate handlers.
                    if (value == null)
                    {
                        return notFoundHandler();
                    }

                    // This check must stay ahead of the type test. With TResult object,
                    // DBNull.Value would otherwise match and be returned as the value instead of
                    // reaching isDbNullHandler.
                    if (value == DBNull.Value)
                    {
                        return isDbNullHandler();
                    }

                    // The pattern test does no numeric conversion. A boxed Int64, as many
                    // providers return for COUNT, does not match TResult int and goes to
                    // unexpectedTypeHandler. The provider's runtime type must match TResult
                    // exactly or be assignable to it.
                    if (value is TResult r)
                    {
                        return r;
                    }
                    
                    return unexpectedTypeHandler(value);
                }
            }
        }

        /// <summary>
        ///     Retrieves the value asynchronous.
        /// </summary>
        /// <typeparam name="TParam">The type of the param.</typeparam>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="statement">The statement.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns>
        ///     The first column of the first row in the result set, cast to the correct type.
        /// </returns>
        public async Task<TResult> RetrieveValueAsync<TParam, TResult>(string connectionString, string statement, CancellationToken cancellationToken,
            params TParam[] parameters)
            where TParam : DbParameter
        {
            Assertion.NotNullOrWhiteSpace(connectionString, () => connectionString);
            Assertion.NotNullOrWhiteSpace(statement, () => statement);
            Assertion.NotNull(parameters, () => parameters);

            using (var connection = new TConnection())
            {
                connection.ConnectionString = connectionString;

                await connection
                    .OpenAsync(cancellationToken)
                    .ConfigureAwait(false);

                using (var command = new TCommand())
                {
                    command.Connection = connection;
                    command.CommandText = statement;
                    // The parameters are attached before execution. An empty params array runs the
                    // statement with no parameters.
                    command.Parameters.AddRange(parameters);

                    var value = await command
                        .ExecuteScalarAsync(cancellationToken)
                        .ConfigureAwait(false);

                    if (value == null)
                    {
                        throw new InvalidOperationException($"Unable to retrieve value. Statement: {statement}.");
                    }

                    // This variant takes no handlers, so a DBNull result always throws and cannot
                    // be replaced with a fallback.
                    if (value == DBNull.Value)
                    {
                        throw new InvalidOperationException($"Value in database is null. Statement: {statement}.");
                    }

                    // The same exact-type rule applies here as in the synchronous overloads: a
                    // returned Int64 does not satisfy TResult int.
                    if (!(value is TResult r))
                    {
                        throw new FenterixInvalidTypeException(typeof(TResult), value.GetType(), value, statement);
                    }
                    
                    return r;
                }
            }
        }

        /// <summary>
        ///     Retrieves the value.
        /// </summary>
        /// <typeparam name="TParam">The type of the parameter.</typeparam>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="statement">The statement.</param>
        /// <param name="parameters">The parameters.</param>
        /// <param name="notFoundHandler">Handles the case where the value is not found.</param>
        /// <param name="isDbNullHandler">Handles the case where the value is DBNull.</param>
        /// <param name="unexpectedTypeHandler">Handles the case where the value is an unexpected type.</param>
        /// <returns>
        ///     The first column of the first row in the result set, cast to the correct type.
        /// </returns>
        public TResult RetrieveValue<TParam, TResult>(
            string connectionString, string statement, List<TParam> parameters,
            Func<TResult> notFoundHandler = null, Func<TResult> isDbNullHandler = null,
            Func<object, TResult> unexpectedTypeHandler = null)
            where TParam : DbParameter
        {
            Assertion.NotNullOrWhiteSpace(connectionString, () => connectionString);
            Assertion.NotNullOrWhiteSpace(statement, () => statement);
            Assertion.NotNull(parameters, () => parameters);

            // The defaults match the overload without parameters, so both throw the same
            // exceptions for the same outcomes.
            notFoundHandler = notFoundHandler ?? (() => { throw new InvalidOperationException($"Unable to retrieve value. Statement: {statement}."); });
            isDbNullHandler = isDbNullHandler ?? (() => { throw new InvalidOperationException($"Value in database is null. Statement: {statement}."); });
            unexpectedTypeHandler = unexpectedTypeHandler ?? ((r) => { throw new FenterixInvalidTypeException(typeof(TResult), r.GetType(), r, statement); });

            using (var connection = new TConnection())
            {
                connection.ConnectionString = connectionString;
                connection.Open();

                using (var command = new TCommand())
                {
                    command.Connection = connection;
                    command.CommandText = statement;
                    command.Parameters.AddRange(parameters.ToArray());

                    var value = command.ExecuteScalar();
                    if (value == null)
                    {
                        return notFoundHandler();
                    }

                    if (value == DBNull.Value)
                    {
                        return isDbNullHandler();
                    }

                    // The null test, then the DBNull test, then the type test must stay in this
                    // order, for the same reason as in the overload without parameters.
                    if (value is TResult r)
                    {
                        return r;
                    }

                    return unexpectedTypeHandler(value);
                }
            }
        }

        /// <summary>
        ///     Query the database.
        /// </summary>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="statement">The statement.</param>
        /// <param name="createResultHandler">Handles creation of result.</param>
        /// <returns>A collection of results.</returns>
        public List<TResult> Query<TResult>(string connectionString, string statement, Func<IDataRecord, TResult> createResultHandler)
        {
            Assertion.NotNullOrWhiteSpace(connectionString, () => connectionString);
            Assertion.NotNullOrWhiteSpace(statement, () => statement);
            // The handler is required because each row must be turned into a TResult. It is called
            // once per row, in the order the reader returns the rows.
            Assertion.NotNull(createResultHandler, () => createResultHandler);

            using (var connection = new TConnection())
            {
                connection.ConnectionString = connectionString;
                connection.Open();

                using (var command = new TCommand())
                {
                    command.Connection = connection;
                    command.CommandText = statement;

                    var reader = command.ExecuteReader();
                    
                    // The list is filled completely before it is returned. A query that matches no
                    // rows yields an empty list, never null.
                    var results = new List<TResult>();

                    // Enumerating the reader walks the rows of the first result set only. Any
                    // further result sets produced by the statement are not read.
                    foreach (IDataRecord dataRecord in reader)
                    {
                        results.Add(createResultHandler(dataRecord));
                    }

                    return results;
                }
            }
        }
        /// <summary>
        ///     Executes the statement.
        /// </summary>
        /// <typeparam name="TParam">The type of the paremeter.</typeparam>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="statement">The statement.</param>
        /// <param name="parameters">The parameters.</param>
        /// <param name="createResultHandler">Handles creation of result.</param>
        /// <returns>List of results.</returns>
        public List<TResult> Query<TParam, TResult>(string connectionString, string statement, List<TParam> parameters, Func<IDataRecord, TResult> createResultHandler)
            where TParam : DbParameter
        {
            Assertion.NotNullOrWhiteSpace(connectionString, () => connectionString);
            Assertion.NotNullOrWhiteSpace(statement, () => statement);
            Assertion.NotNull(parameters, () => parameters);
            Assertion.NotNull(createResultHandler, () => createResultHandler);

            using (var connection = new TConnection())
            {
                connection.ConnectionString = connectionString;
                connection.Open();

                using (var command = new TCommand())
                {
                    command.Connection = connection;
                    command.CommandText = statement;
                    command.Parameters.AddRange(parameters.ToArray());

                    // The reader is consumed fully inside this method, so the caller receives only
                    // the mapped objects and never the reader itself.
                    var reader = command.ExecuteReader();

                    var results = new List<TResult>();

                    foreach (IDataRecord dataRecord in reader)
                    {
                        results.Add(createResultHandler(dataRecord));
                    }

                    return results;
                }
            }
        }

        /// <summary>
        ///     Query the database.
        /// </summary>
        /// <typeparam name="TParam">The type of the param.</typeparam>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="statement">The statement.</param>
        /// <param name="createResultHandler">Handles creation of result.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="parameters">The parameters.</param>
        public async Task<IEnumerable<TResult>> QueryAsync<TParam, TResult>(string connectionString, string statement,
                Func<IDataRecord, TResult> createResultHandler, CancellationToken cancellationToken, params TParam[] parameters)
            where TParam : DbParameter
        {
            Assertion.NotNullOrWhiteSpace(connectionString, () => connectionString);
            Assertion.NotNullOrWhiteSpace(statement, () => statement);
            Assertion.NotNull(createResultHandler, () => createResultHandler);
            Assertion.NotNull(parameters, () => parameters);

            using (var connection = new TConnection())
            {
                connection.ConnectionString = connectionString;

                await connection
                    .OpenAsync(cancellationToken)
                    .ConfigureAwait(false);

                using (var command = new TCommand())
                {
                    command.Connection = connection;
                    command.CommandText = statement;
                    command.Parameters.AddRange(parameters);

                    var reader = await command
                        .ExecuteReaderAsync(cancellationToken)
                        .ConfigureAwait(false);

                    // Rows are read synchronously through the enumerator after the asynchronous
                    // execute, so the cancellation token is not observed while the rows are read.
                    var results = new List<TResult>();

                    foreach (IDataRecord dataRecord in reader)
                    {
                        results.Add(createResultHandler(dataRecord));
                    }

                    // The list is returned as IEnumerable but is already fully filled. Enumerating
                    // it again does not query the database again.
                    return results;
                }
            }
        }

        /// <summary>
        ///     The first record of the query, or null when it gives none. The record keeps its values after the
        ///     connection is closed.
        /// </summary>
        public async Task<IDataRecord> RetrieveFirstRecordAsync<TParam>(string connectionString, string statement, CancellationToken cancellationToken,
                params TParam[] parameters)
            where TParam : DbParameter
        {
            return (await QueryAsync<TParam, IDataRecord>(connectionString, statement, dataRecord => dataRecord, cancellationToken, parameters)
                .ConfigureAwait(false)).FirstOrDefault();
        }

        /// <summary>
        ///     All records of the query; they keep their values after the connection is closed.
        /// </summary>
        public Task<IEnumerable<IDataRecord>> RetrieveAllRecordsAsync<TParam>(string connectionString, string statement, CancellationToken cancellationToken,
                params TParam[] parameters)
            where TParam : DbParameter
        {
            return QueryAsync<TParam, IDataRecord>(connectionString, statement, dataRecord => dataRecord, cancellationToken, parameters);
        }
    }
}
