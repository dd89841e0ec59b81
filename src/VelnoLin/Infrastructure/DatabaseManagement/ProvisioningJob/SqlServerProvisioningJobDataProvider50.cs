/*
 * Reads provisioning job rows from a SQL Server dbo.ProvisioningJob table and maps each row to a
 * ProvisioningJobItem through the injected query helper. Saves and deletes go to a fresh
 * SqlServerProvisioningJobDataProvider built on the same helper. Every read builds its connection
 * string from the given DatabaseDescriptor and sends typed SqlParameters through the shared
 * Database instance. Problems come back through the out errorMessage instead of being thrown. A
 * null return alone is not a failure: callers check whether errorMessage is empty to tell "nothing
 * found" from an error.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Services.ProvisioningService.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement.ProvisioningJob
{
    internal class SqlServerProvisioningJobDataProvider50 : IProvisioningJobDataProvider
    {
        /// <summary>
        /// Created once in the constructor and used by every read; the connection string is passed
        /// in on each Query call.
        /// </summary>
        private readonly Database<SqlConnection, SqlCommand> _database;
        /// <summary>
        /// Supplies GetProvisioningJobItemFrom, the row mapper for every query here, and is also
        /// handed to the provider that performs saves and deletes.
        /// </summary>
        private readonly IQueryHelper<SqlParameter, SqlParameterDescriptor> _queryHelper;

        public SqlServerProvisioningJobDataProvider50(IQueryHelper<SqlParameter, SqlParameterDescriptor> queryHelper)
        {
            _database = new Database<SqlConnection, SqlCommand>();

            // The helper is checked before it is stored, since every read and every delegated
            // write depends on it.
            Assertion.NotNull(queryHelper, () => queryHelper);
            _queryHelper = queryHelper;
        }

        /// <summary>
        /// Jobs are written and deleted as at the later schema versions; the version 5.0 query
        /// helper supports reading only, so a save is reported through errorMessage.
        /// </summary>
        public void SaveProvisioningJobItem(DatabaseDescriptor databaseDescriptor, ProvisioningJobItem item, out string errorMessage)
        {
            // A new delegate provider is built on each call and shares only the query helper, so
            // _database takes no part in writes.
            new SqlServerProvisioningJobDataProvider(_queryHelper).SaveProvisioningJobItem(databaseDescriptor, item, out errorMessage);
        }

        public void DeleteProvisioningJobItem(DatabaseDescriptor databaseDescriptor, Guid itemId, out string errorMessage)
        {
            new SqlServerProvisioningJobDataProvider(_queryHelper).DeleteProvisioningJobItem(databaseDescriptor, itemId, out errorMessage);
        }

        public ProvisioningJobItem RetrieveServerProvisioningJobItem(DatabaseDescriptor databaseDescriptor, Guid packageId, Guid versionId, int jobType,
                                                                     out string errorMessage)
        {
            // Set up front so that a single match or an empty result leaves the out value empty.
            errorMessage = string.Empty;

            try
            {
                List<SqlParameter> parameters = new List<SqlParameter>
                    {
                        new SqlParameter {ParameterName = "JobType", SqlDbType = System.Data.SqlDbType.Int, Value = jobType},
                        new SqlParameter {ParameterName = "TargetType", SqlDbType = System.Data.SqlDbType.Int, Value = 0}
                    };

                // Only the job type and a target type of 0 filter the rows; packageId and
                // versionId appear only in the error texts, so two rows with the same job type
                // count as more than one match.
                var items = _database.Query(databaseDescriptor.BuildConnectionString(), 
                    $"SELECT * FROM dbo.ProvisioningJob WHERE JobType=@JobType AND TargetType=@TargetType", parameters, _queryHelper.GetProvisioningJobItemFrom);

                // No match is a normal outcome: null is returned with errorMessage still empty.
                if (items.Count == 0)
                {
                    return null;
                }

                // More than one row makes the lookup ambiguous, so null is returned and the count
                // goes into errorMessage; two rows give "Unexpected number of items found: '2'".
                if (items.Count > 1)
                {
                    errorMessage =
                        $"Retrieving server provisioning job item failed. Unexpected number of items found: '{items.Count}'. Compatibility level: 4.0. Package id: '{packageId}'. Version id: '{versionId}'. Job type: '{jobType}'. Target type: '{0}'.";
                    return null;
                }

                return items[0];
            }
            catch(Exception ex)
            {
                // Any exception from building the connection string, querying or mapping rows
                // becomes a log message carrying the lookup keys, so it never reaches the caller.
                errorMessage = ex.ToLogMessage("Error on retrieving server provisioning job item. Compatibility level: 4.0. Package id: '{0}'. Version id: '{1}'. Job type: '{2}'. Target type: '{3}'.",
                        packageId, versionId, jobType, 0);
                return null;
            }
        }

        public IEnumerable<ProvisioningJobItem> RetrieveServerProvisioningJobItems(DatabaseDescriptor databaseDescriptor, out string errorMessage)
        {
            return InternalGetProvisioningJobItems(databaseDescriptor, (int)TargetType.Server, out errorMessage);
        }
        
        public ProvisioningJobItem RetrieveClientProvisioningJobItem(DatabaseDescriptor databaseDescriptor, Guid packageId, Guid versionId, int jobType, string targetName, 
            out string errorMessage)
        {
            errorMessage = string.Empty;

            try
            {
                List<SqlParameter> parameters = new List<SqlParameter>
                    {
                        new SqlParameter {ParameterName = "JobType", SqlDbType = System.Data.SqlDbType.Int, Value = jobType},
                        new SqlParameter {ParameterName = "TargetType", SqlDbType = System.Data.SqlDbType.Int, Value = (int)TargetType.Client},
                        new SqlParameter {ParameterName = "Target", SqlDbType = System.Data.SqlDbType.NVarChar, Value = targetName}
                    };

                // Adding Target to the filter means one row is expected per job type, client
                // target type and target name.
                var items = _database.Query(databaseDescriptor.BuildConnectionString(), 
                    $"SELECT * FROM dbo.ProvisioningJob WHERE JobType=@JobType AND TargetType=@TargetType AND Target=@Target", parameters, _queryHelper.GetProvisioningJobItemFrom);

                if (items.Count == 0)
                {
                    return null;
                }

                if (items.Count > 1)
                {
                    // As in the server lookup, several rows sharing job type and target name
                    // return null with the count reported.
                    errorMessage =
                        $"Retrieving client provisioning job item failed. Unexpected number of items found: '{items.Count}'. Compatibility level: 4.0. Package id: '{packageId}'. Version id: '{versionId}'. Job type: '{jobType}'. Target type: '{(int)TargetType.Client}'. Target name: '{targetName}'.";
                    return null;
                }

                return items[0];
            }
            catch (Exception ex)
            {
                errorMessage = ex.ToLogMessage(
                    "Error on retrieving client provisioning job item. Compatibility level: 4.0.  Package id: '{0}'. Version id: '{1}'. Job type: '{2}'. Target type: '{3}'. Target name: '{4}'.",
                    packageId, versionId, jobType, (int) TargetType.Client, targetName);
                return null;
            }
        }

        public IEnumerable<ProvisioningJobItem> RetrieveClientProvisioningJobItems(DatabaseDescriptor databaseDescriptor, out string errorMessage)
        {
            return InternalGetProvisioningJobItems(databaseDescriptor, (int)TargetType.Client, out errorMessage);
        }

        /// <summary>
        /// Serves both the server and client list methods; targetType alone decides which rows come
        /// back, with no job type filter.
        /// </summary>
        private IEnumerable<ProvisioningJobItem> InternalGetProvisioningJobItems(DatabaseDescriptor databaseDescriptor, int targetType, out string errorMessage)
        {
            errorMessage = string.Empty;

            try
            {
                List<SqlParameter> parameters = new List<SqlParameter>
                    {
                        new SqlParameter {ParameterName = "TargetType", SqlDbType = System.Data.SqlDbType.Int, Value = targetType}
                    };

                var items = _database.Query(databaseDescriptor.BuildConnectionString(), $"SELECT * FROM dbo.ProvisioningJob WHERE TargetType=@TargetType", parameters,
                    _queryHelper.GetProvisioningJobItemFrom);

                // An empty result yields null rather than an empty list, so callers must
                // null-check even when errorMessage is empty.
                return items.Count == 0 ? null : items;
            }
            catch (Exception ex)
            {
                // Only the target type is logged because it is the sole filter of this query.
                errorMessage = ex.ToLogMessage("Error on retrieving provisioning job items. Target type: '{0}'.", targetType);
                return null;
            }
        }
    }
}
