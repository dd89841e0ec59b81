/*
 * Reads provisioning job rows from the dbo.ProvisioningJob table on SQL Server, either a single
 * job or all jobs of one target type, for server and for client targets. Each method builds a
 * parameter list, runs a SELECT through the shared _database instance using the connection string
 * built from the given descriptor, and turns each row into an item with the injected helper's
 * GetProvisioningJobItemFrom. No method lets an exception escape: each one catches it, puts a log
 * text into errorMessage and returns null. Callers tell "nothing found" (null, empty message) from
 * failure (null, non-empty message) only by reading errorMessage.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using ProvisioningTargetType = VelnoLin.Services.ProvisioningService.Contracts.TargetType;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    /// <summary>
    ///     Data provider for Microsoft SQL Server on compatibility level 50. For general notes on data providers see
    ///     documentation of interface <see cref="IDataProvider" />.
    /// </summary>
    internal partial class SqlServerDataProvider50 : BaseDataProvider, IDataProvider
    {
        /// <summary>
        /// Supplies the row-to-item mapping used by every query here; set once in the constructor
        /// and never reassigned.
        /// </summary>
        private readonly IQueryHelper<SqlParameter> _queryHelper;
        /// <summary>
        /// One instance is shared by all calls; each call passes its own connection string, so the
        /// provider is not tied to a single database.
        /// </summary>
        private readonly Database<SqlConnection, SqlCommand> _database = new Database<SqlConnection, SqlCommand>();

        /// <summary>
        ///     Ctors the specified query helper.
        /// </summary>
        /// <param name="queryHelper">The query helper.</param>
        public SqlServerDataProvider50(IQueryHelper<SqlParameter> queryHelper)
        {
            // Rejecting null here matters: otherwise the first query would fail inside its try
            // block and reach the caller only as an error message.
            Assertion.NotNull(queryHelper, () => queryHelper);

            _queryHelper = queryHelper;
        }

        /// <summary>
        ///     Retrieves a server provisioning job item specified by package and version id, job type and target type.
        /// </summary>
        /// <param name="databaseDescriptor">The database descriptor.</param>
        /// <param name="packageId">The package id.</param>
        /// <param name="versionId">The version id.</param>
        /// <param name="jobType">Type of the job.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <returns></returns>
        public ProvisioningJobItem RetrieveServerProvisioningJobItem(DatabaseDescriptor databaseDescriptor, Guid packageId, Guid versionId, int jobType,
            out string errorMessage)
        {
            // Set before the try block because an out parameter must be assigned on every path; an
            // empty string means no error.
            errorMessage = string.Empty;

            try
            {
                // Rows are filtered only by job type and the server target type; packageId and
                // versionId are not bound here and appear only in the messages below.
                var queryParameters = new List<SqlParameter>
                {
                    new SqlParameter {ParameterName = "JobType", SqlDbType = System.Data.SqlDbType.Int, Value = jobType},
                    new SqlParameter {ParameterName = "TargetType", SqlDbType = System.Data.SqlDbType.Int, Value = ((int) ProvisioningTargetType.Server)}
                };

                // Values are bound as parameters rather than placed in the SQL text, and each
                // returned row goes through the helper's mapping delegate.
                var items = _database.Query(databaseDescriptor.BuildConnectionString(),
                    "SELECT * FROM dbo.ProvisioningJob WHERE JobType=@JobType AND TargetType=@TargetType", queryParameters,
                    _queryHelper.GetProvisioningJobItemFrom);

                // No match is not an error: the caller gets null while errorMessage stays empty.
                if (items.Count == 0)
                    return null;

                // An ambiguous result counts as a failure: for example, 2 matching rows give null
                // and a message reporting '2', instead of picking one of them.
                if (items.Count > 1)
                {
                    errorMessage =
                        $"Retrieving server provisioning job item failed. Unexpected number of items found: '{items.Count}'. Compatibility level: 4.0. Package id: '{packageId}'. Version id: '{versionId}'. Job type: '{jobType}'. Target type: '{((int) ProvisioningTargetType.Server)}'.";
                    return null;
                }

                return items[0];
            }
            catch (Exception x)
            {
                // Any failure, such as a bad descriptor, a connection error or a mapping error,
                // ends up here; ToLogMessage fills the four placeholders in order from the values
                // after the template.
                errorMessage = x.ToLogMessage(
                    "Error on retrieving server provisioning job item. Compatibility level: 4.0. Package id: '{0}'. Version id: '{1}'. Job type: '{2}'. Target type: '{3}'.",
                    packageId, versionId, jobType, (int) ProvisioningTargetType.Server);
                return null;
            }
        }

        /// <summary>
        ///     Retrieves all server provisioning job items.
        /// </summary>
        /// <param name="databaseDescriptor">The database descriptor.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <returns></returns>
        public List<ProvisioningJobItem> RetrieveServerProvisioningJobItems(DatabaseDescriptor databaseDescriptor, out string errorMessage)
        {
            errorMessage = string.Empty;

            try
            {
                var queryParameters = new List<SqlParameter>
                {
                    new SqlParameter {ParameterName = "TargetType", SqlDbType = System.Data.SqlDbType.Int, Value = ((int) ProvisioningTargetType.Server)}
                };

                // Returns every server-target job regardless of job type.
                var items = _database.Query(databaseDescriptor.BuildConnectionString(),
                    "SELECT * FROM dbo.ProvisioningJob WHERE TargetType=@TargetType", queryParameters,
                    _queryHelper.GetProvisioningJobItemFrom);

                // An empty result becomes null rather than an empty list, so callers must check
                // for null even when errorMessage is empty.
                return items.Count == 0 ? null : items;
            }
            catch (Exception x)
            {
                // The message carries only the target type, because this query has no other
                // inputs.
                errorMessage =
                    x.ToLogMessage("Error on retrieving server provisioning job items. Target type: '{0}'.", (int) ProvisioningTargetType.Server);
                return null;
            }
        }

        /// <summary>
        ///     Retrieves a client provisioning job item specified by package and version id, job type, target type and target name.
        /// </summary>
        /// <param name="databaseDescriptor">The database descriptor.</param>
        /// <param name="packageId">The package id.</param>
        /// <param name="versionId">The version id.</param>
        /// <param name="jobType">Type of the job.</param>
        /// <param name="targetName">Name of the target.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <returns></returns>
        public ProvisioningJobItem RetrieveClientProvisioningJobItem(DatabaseDescriptor databaseDescriptor, Guid packageId, Guid versionId, int jobType,
            string targetName, out string errorMessage)
        {
            errorMessage = string.Empty;

            try
            {
                // Like the server lookup, but with a third filter on the Target column, so client
                // jobs are narrowed to a single named target.
                var queryParameters = new List<SqlParameter>
                {
                    new SqlParameter {ParameterName = "JobType", SqlDbType = System.Data.SqlDbType.Int, Value = jobType},
                    new SqlParameter {ParameterName = "TargetType", SqlDbType = System.Data.SqlDbType.Int, Value = ((int) ProvisioningTargetType.Client)},
                    new SqlParameter {ParameterName = "Target", SqlDbType = System.Data.SqlDbType.NVarChar, Value = targetName}
                };

                var items = _database.Query(databaseDescriptor.BuildConnectionString(),
                    "SELECT * FROM dbo.ProvisioningJob WHERE JobType=@JobType AND TargetType=@TargetType AND Target=@Target", queryParameters,
                    _queryHelper.GetProvisioningJobItemFrom);


                // Zero matches for this job type, target type and target name give null with an
                // empty errorMessage.
                if (items.Count == 0)
                    return null;

                // Two or more rows for the same job type and target name are reported with their
                // count, and null is returned.
                if (items.Count > 1)
                {
                    errorMessage =
                        $"Retrieving client provisioning job item failed. Unexpected number of items found: '{items.Count}'. Compatibility level: 4.0. Package id: '{packageId}'. Version id: '{versionId}'. Job type: '{jobType}'. Target type: '{((int) ProvisioningTargetType.Client)}'. Target name: '{targetName}'.";
                    return null;
                }

                return items[0];
            }
            catch (Exception x)
            {
                // The template has five placeholders, filled in order by package id, version id,
                // job type, client target type and target name.
                errorMessage = x.ToLogMessage(
                    "Error on retrieving client provisioning job item. Compatibility level: 4.0.  Package id: '{0}'. Version id: '{1}'. Job type: '{2}'. Target type: '{3}'. Target name: '{4}'.",
                    packageId, versionId, jobType, (int) ProvisioningTargetType.Client, targetName);
                return null;
            }
        }

        /// <summary>
        ///     Retrieves all client provisioning job items.
        /// </summary>
        /// <param name="databaseDescriptor">The database descriptor.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <returns></returns>
        public List<ProvisioningJobItem> RetrieveClientProvisioningJobItems(DatabaseDescriptor databaseDescriptor, out string errorMessage)
        {
            errorMessage = string.Empty;

            try
            {
                var queryParameters = new List<SqlParameter>
                {
                    new SqlParameter {ParameterName = "TargetType", SqlDbType = System.Data.SqlDbType.Int, Value = ((int) ProvisioningTargetType.Client)}
                };

                // Returns every client-target job across all target names and job types.
                var items = _database.Query(databaseDescriptor.BuildConnectionString(),
                    "SELECT * FROM dbo.ProvisioningJob WHERE TargetType=@TargetType", queryParameters,
                    _queryHelper.GetProvisioningJobItemFrom);

                // As in the server listing, no rows yields null rather than an empty list.
                return items.Count == 0 ? null : items;
            }
            catch (Exception x)
            {
                // On failure the caller gets null and this message, which looks the same as the
                // empty-result case except that errorMessage is non-empty.
                errorMessage =
                    x.ToLogMessage("Error on retrieving client provisioning job items. Target type: '{0}'.", (int) ProvisioningTargetType.Client);
                return null;
            }
        }
    }
}
