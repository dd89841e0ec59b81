/*
 * Reads and writes configuration entries in dbo.Configuration and provisioning job rows in
 * dbo.ProvisioningJob on SQL Server. Every public method catches its own exceptions and reports
 * failures through an out errorMessage string, where an empty string means success. Each query is
 * parameterised and runs through the shared _database helper, using a connection string built from
 * the DatabaseDescriptor passed to that call. Both save methods first look the row up and then
 * choose between INSERT and UPDATE: SaveConfigurationItem uses RetrieveConfigurationItem, and
 * SaveProvisioningJobItem uses the private FindProvisioningJobItem. Provisioning job SQL,
 * parameters and row mapping come from the injected query helper.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using ProvisioningJobTargetType = VelnoLin.Services.ProvisioningService.Contracts.TargetType;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    /// <summary>
    /// Stores no per-database state, because every call brings its own descriptor, so one instance
    /// can serve any number of SQL Server databases.
    /// </summary>
    internal class SqlServerDataProvider : BaseDataProvider, IDataProvider
    {
        /// <summary>
        /// One Database helper shared by all calls. It receives a fresh connection string on each
        /// call, so it holds no connection between methods.
        /// </summary>
        private readonly Database<SqlConnection, SqlCommand> _database= new Database<SqlConnection, SqlCommand>();
        /// <summary>
        /// Turns a ProvisioningJobItem into parameter descriptors, builds the insert and update SQL
        /// from them, and maps result rows back into items. The constructor rejects a null helper.
        /// </summary>
        private readonly IQueryHelper<SqlParameter> _queryHelper;

        public SqlServerDataProvider(IQueryHelper<SqlParameter> queryHelper)
        {
            Assertion.NotNull(queryHelper, () => queryHelper);
            _queryHelper = queryHelper;
        }

        public List<ConfigurationItem> RetrieveConfigurationGroup(DatabaseDescriptor databaseDescriptor, ConfigurationGroupKey groupKey, out string errorMessage)
        {
            // Set before the try so that a successful call leaves the caller with an empty message
            // rather than an unassigned one.
            errorMessage = string.Empty;
            try
            {
                // If this check throws, for example for a non-SQL Server descriptor, the catch
                // below turns the exception into errorMessage and the method returns null.
                databaseDescriptor.Assert(DatabaseSystemName.SqlServer);
                // Returns whatever list Query yields for the group, so a group with no rows is not
                // reported as an error here. Each row is mapped into a new ConfigurationItem by
                // casting the three selected columns.
                return _database.Query(databaseDescriptor.BuildConnectionString(), "SELECT ConfigGroupKey, ConfigKey, ConfigValue FROM dbo.Configuration WHERE ConfigGroupKey = @GroupKey",
                    new List<SqlParameter>
                    {
                        new SqlParameter {ParameterName = "GroupKey", SqlDbType = SqlDbType.Int, Value = groupKey}
                    }, dataRecord =>
                    {
                        return new ConfigurationItem
                        {
                            GroupKey = (ConfigurationGroupKey) dataRecord["ConfigGroupKey"],
                            Key = (string) dataRecord["ConfigKey"],
                            Value = (string) dataRecord["ConfigValue"]
                        };
                    });
            }
            catch (Exception ex)
            {
                // On any exception the caller gets null together with a formatted message that
                // names the group key.
                errorMessage = ex.ToLogMessage("Error on retrieving the configuration group '{0}'.", groupKey);
                return null;
            }
        }

        /// <summary>
        /// Has three outcomes: the single matching item; null with itemNotFound set to true; or
        /// null with errorMessage filled in. Callers such as SaveConfigurationItem rely on telling
        /// the last two apart.
        /// </summary>
        public ConfigurationItem RetrieveConfigurationItem(DatabaseDescriptor databaseDescriptor, ConfigurationGroupKey groupKey, string itemKey, out bool itemNotFound, out string errorMessage)
        {
            errorMessage = string.Empty;
            itemNotFound = false;
            try
            {
                databaseDescriptor.Assert(DatabaseSystemName.SqlServer);
                // A blank key is rejected before any database work, and the catch reports that
                // rejection as an error rather than as not-found.
                Assertion.NotNullOrWhiteSpace(itemKey, () => itemKey);

                var configurationItems = _database.Query(databaseDescriptor.BuildConnectionString(), "SELECT ConfigGroupKey, ConfigKey, ConfigValue FROM dbo.Configuration WHERE ConfigGroupKey = @GroupKey AND ConfigKey = @ConfigKey",
                    new List<SqlParameter>
                    {
                        new SqlParameter {ParameterName = "GroupKey", SqlDbType = SqlDbType.Int, Value = groupKey},
                        new SqlParameter {ParameterName = "ConfigKey", SqlDbType = SqlDbType.NVarChar, Value = itemKey}
                    }, dataRecord =>
                        {
                            return new ConfigurationItem
                                   {
                                       GroupKey = (ConfigurationGroupKey) dataRecord["ConfigGroupKey"],
                                       Key = (string) dataRecord["ConfigKey"],
                                       Value = (string) dataRecord["ConfigValue"]
                                   };
                        });

                // Zero rows is a normal outcome and is reported only through the flag, so
                // errorMessage stays empty.
                if (configurationItems.Count == 0)
                {
                    itemNotFound = true;
                    return null;
                }

                // The pair of group and key is expected to identify at most one row. Two or more
                // matches are reported as an error, and the method does not pick one of them.
                if (configurationItems.Count > 1)
                {
                    errorMessage = $"Unexpected number '{configurationItems.Count}' of configuration items '{itemKey}' found in group '{groupKey}'.";
                    return null;
                }

                return configurationItems[0];
            }
            catch (Exception ex)
            {
                errorMessage = ex.ToLogMessage("Error on retrieving the configuration item '{0}' in group '{1}'.", itemKey, groupKey);
                return null;
            }
        }

        /// <summary>
        /// Performs an insert-or-update keyed by group and key. errorMessage is first assigned by
        /// the lookup call at the next step, and on the success path it keeps the empty string that
        /// call left.
        /// </summary>
        public void SaveConfigurationItem(DatabaseDescriptor databaseDescriptor, ConfigurationItem item, out string errorMessage)
        {
            try
            {
                databaseDescriptor.Assert(DatabaseSystemName.SqlServer);
                item.Assert();

                var itemNotFound = false;
                // Only the not-found flag and the error are used from this lookup; the returned
                // item is discarded.
                RetrieveConfigurationItem(databaseDescriptor, item.GroupKey, item.Key, out itemNotFound, out errorMessage);
                // Any lookup failure, including the duplicate-row case, stops the save before
                // anything is written. The inner message is appended to a wrapper that includes
                // the item.
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = $"Error on saving configuration item. Could not determine whether item is already stored. {item.ToLogMessage()} {errorMessage}";
                    return;
                }

                // Example: saving group 3, key "A" when no such row exists runs the INSERT. Saving
                // the same key again with a new value then finds the row and runs the UPDATE.
                if (itemNotFound)
                {
                    _database.Execute(databaseDescriptor.BuildConnectionString(), "INSERT INTO dbo.Configuration (ConfigGroupKey, ConfigKey, ConfigValue) VALUES (@GroupKey, @ConfigKey, @ConfigValue)",
                        new List<SqlParameter>
                        {
                            new SqlParameter {ParameterName = "GroupKey", SqlDbType = SqlDbType.Int, Value = item.GroupKey},
                            new SqlParameter {ParameterName = "ConfigKey", SqlDbType = SqlDbType.NVarChar, Value = item.Key},
                            new SqlParameter {ParameterName = "ConfigValue", SqlDbType = SqlDbType.NVarChar, Value = item.Value}
                        });
                }
                else
                {
                    // Only ConfigValue changes. Group and key act solely as the row identity in
                    // the WHERE clause.
                    _database.Execute(databaseDescriptor.BuildConnectionString(), "UPDATE dbo.Configuration SET ConfigValue=@ConfigValue WHERE ConfigGroupKey = @GroupKey and ConfigKey = @ConfigKey",
                        new List<SqlParameter>
                        {
                            new SqlParameter {ParameterName = "GroupKey", SqlDbType = SqlDbType.Int, Value = item.GroupKey},
                            new SqlParameter {ParameterName = "ConfigKey", SqlDbType = SqlDbType.NVarChar, Value = item.Key},
                            new SqlParameter {ParameterName = "ConfigValue", SqlDbType = SqlDbType.NVarChar, Value = item.Value}
                        });
                }
            }
            catch (Exception ex)
            {
                errorMessage = ex.ToLogMessage("Error on saving configuration item. {0}", item.ToLogMessage());
            }
        }

        /// <summary>
        /// Deletes by group and key only, so item.Value plays no part in which row is removed. The
        /// code does not check how many rows were affected, so deleting an absent item reports no
        /// error.
        /// </summary>
        public void DeleteConfigurationItem(DatabaseDescriptor databaseDescriptor, ConfigurationItem item, out string errorMessage)
        {
            errorMessage = string.Empty;
            try
            {
                databaseDescriptor.Assert(DatabaseSystemName.SqlServer);
                item.Assert();

                _database.Execute(databaseDescriptor.BuildConnectionString(), "DELETE FROM dbo.Configuration WHERE ConfigGroupKey=@GroupKey AND ConfigKey=@ConfigKey",
                    new List<SqlParameter>
                    {
                        new SqlParameter {ParameterName = "GroupKey", SqlDbType = SqlDbType.Int, Value = item.GroupKey},
                        new SqlParameter {ParameterName = "ConfigKey", SqlDbType = SqlDbType.NVarChar, Value = item.Key}
                    });
            }
            catch (Exception ex)
            {
                errorMessage = ex.ToLogMessage("Error on deleting configuration item. {0}", item.ToLogMessage());
            }
        }

        /// <summary>
        /// Follows the same lookup-then-insert-or-update pattern as SaveConfigurationItem, but the
        /// row identity is item.Id.
        /// </summary>
        public void SaveProvisioningJobItem(DatabaseDescriptor databaseDescriptor, ProvisioningJobItem item, out string errorMessage)
        {
            try
            {
                databaseDescriptor.Assert(DatabaseSystemName.SqlServer);
                item.Assert();

                var itemNotFound = false;
                // Works like the configuration lookup: an error, including more than one row with
                // the same Id, aborts the save before any write.
                FindProvisioningJobItem(databaseDescriptor, item.Id, out itemNotFound, out errorMessage);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = $"Error on saving provisioning job item. Could not determine whether item is already stored. {item.ToLogMessage()} {errorMessage}";
                    return;
                }
 
                var query = string.Empty;
                List<SqlParameter> parameters;
                // Descriptors are computed once from the item and fed to whichever query builder
                // is chosen below.
                var itemParameterDescriptors = _queryHelper.GetParameterDescriptorsFrom(item);
                if (itemNotFound)
                {
                    // The helper returns both the SQL text and its matching parameter list through
                    // out arguments, and both are passed straight to Execute.
                    _queryHelper.BuildInsertJobItemQuery(itemParameterDescriptors, out query, out parameters);
                    _database.Execute(databaseDescriptor.BuildConnectionString(), query, parameters);
                }
                else
                {
                    _queryHelper.BuildUpdateJobItemQuery(itemParameterDescriptors, out query, out parameters);
                    _database.Execute(databaseDescriptor.BuildConnectionString(), query, parameters);
                }
            }
            catch (Exception ex)
            {
                errorMessage = ex.ToLogMessage("Error on saving provisioning job item. {0}", item.ToLogMessage());
            }
        }

        /// <summary>
        /// Deletes a single job row by Id. errorMessage stays empty when no row matches.
        /// </summary>
        public void DeleteProvisioningJobItem(DatabaseDescriptor databaseDescriptor, Guid itemId, out string errorMessage)
        {
            errorMessage = string.Empty;
            try
            {
                databaseDescriptor.Assert(DatabaseSystemName.SqlServer);
                Assertion.NotNull(itemId, () => itemId);

                // The sys.tables guard means the statement does nothing, instead of failing, on a
                // database with no table named ProvisioningJob.
                _database.Execute(databaseDescriptor.BuildConnectionString(), "IF EXISTS (SELECT * FROM sys.tables where name = 'ProvisioningJob') DELETE FROM dbo.ProvisioningJob WHERE Id=@Id",
                    new List<SqlParameter>
                    {
                        new SqlParameter { ParameterName = "Id", DbType = DbType.Guid, Value = itemId}
                    }); 
             }
            catch (Exception ex)
            {
                errorMessage = ex.ToLogMessage("Error on deleting provisioning job item with id. {0}", itemId);
            }
        }

        /// <summary>
        /// Looks up one server-target job by package, version and job type, with TargetType fixed
        /// to Server. Null is returned both when nothing matches, with errorMessage empty, and when
        /// several rows match, with errorMessage set, so callers must check the message to tell
        /// these apart.
        /// </summary>
        public ProvisioningJobItem RetrieveServerProvisioningJobItem(DatabaseDescriptor databaseDescriptor, Guid packageId, Guid versionId, int jobType, out string errorMessage)
        {
            errorMessage = string.Empty;
            try
            {
                var parameters = new List<SqlParameter>
                {
                    new SqlParameter {ParameterName = "PackageId", DbType = DbType.Guid, Value = packageId},
                    new SqlParameter {ParameterName = "VersionId", DbType = DbType.Guid, Value = versionId},
                    new SqlParameter {ParameterName = "JobType", SqlDbType = SqlDbType.Int, Value = jobType},
                    new SqlParameter {ParameterName = "TargetType", SqlDbType = SqlDbType.Int, Value = ProvisioningJobTargetType.Server}
                };

                // Rows are mapped by the query helper's GetProvisioningJobItemFrom, passed as a
                // method group.
                var items = _database.Query(databaseDescriptor.BuildConnectionString(), "SELECT * FROM dbo.ProvisioningJob WHERE PackageId=@PackageId AND VersionId=@VersionId AND JobType=@JobType AND TargetType=@TargetType", parameters, _queryHelper.GetProvisioningJobItemFrom);
                if (items.Count == 0)
                {
                    return null;
                }

                if (items.Count > 1)
                {
                    errorMessage = $@"Retrieving server provisioning job item failed. Unexpected number of items found: '{items.Count}'. Package id: '{packageId}'. Version id: '{versionId}'. Job type: '{jobType}'. Target type: '{ProvisioningJobTargetType.Server}'.";
                    return null;
                }

                return items[0];
            }
            catch (Exception ex)
            {
                errorMessage = ex.ToLogMessage(
                    "Error on retrieving server provisioning job item. " +
                    " Package id: '{0}'. Version id: '{1}'. Job type: '{2}'. Target type: '{3}'.", packageId, versionId, jobType, ProvisioningJobTargetType.Server);
                return null;
            }
        }

        /// <summary>
        /// Returns every job whose TargetType is Server.
        /// </summary>
        public List<ProvisioningJobItem> RetrieveServerProvisioningJobItems(DatabaseDescriptor databaseDescriptor, out string errorMessage)
        {
            errorMessage = string.Empty;
            try
            {
                var parameters = new List<SqlParameter>
                {
                    new SqlParameter {ParameterName = "TargetType", SqlDbType = SqlDbType.Int, Value = ProvisioningJobTargetType.Server}
                };

                var items = _database.Query(databaseDescriptor.BuildConnectionString(), "SELECT * FROM dbo.ProvisioningJob WHERE TargetType=@TargetType", parameters, _queryHelper.GetProvisioningJobItemFrom);
                // An empty result becomes null rather than an empty list, so a null return with an
                // empty errorMessage means there are no server jobs.
                return items.Count == 0 ? null : items;
            }
            catch (Exception ex)
            {
                errorMessage = ex.ToLogMessage("Error on retrieving server provisioning job items. Target type: '{0}'.", ProvisioningJobTargetType.Server);
                return null;
            }
        }

        /// <summary>
        /// Client counterpart of the server lookup, with an extra Target filter on targetName. The
        /// same null-plus-message rules apply for zero or several matches.
        /// </summary>
        public ProvisioningJobItem RetrieveClientProvisioningJobItem(DatabaseDescriptor databaseDescriptor, Guid packageId, Guid versionId, int jobType, string targetName, out string errorMessage)
        {
            errorMessage = string.Empty;
            try
            {
                var parameters = new List<SqlParameter>
                {
                    new SqlParameter {ParameterName = "PackageId", DbType = DbType.Guid, Value = packageId},
                    new SqlParameter {ParameterName = "VersionId", DbType = DbType.Guid, Value = versionId},
                    new SqlParameter {ParameterName = "JobType", SqlDbType = SqlDbType.Int, Value = jobType},
                    new SqlParameter {ParameterName = "TargetType", SqlDbType = SqlDbType.Int, Value = ProvisioningJobTargetType.Client},
                    new SqlParameter {ParameterName = "Target", SqlDbType = SqlDbType.NVarChar, Value = targetName},
                };

                var items = _database.Query(databaseDescriptor.BuildConnectionString(), "SELECT * FROM dbo.ProvisioningJob WHERE PackageId=@PackageId AND VersionId=@VersionId AND JobType=@JobType AND TargetType=@TargetType AND Target=@Target", parameters, _queryHelper.GetProvisioningJobItemFrom);
                if (items.Count == 0)
                {
                    return null;
                }

                if (items.Count > 1)
                {
                    errorMessage = $@"Retrieving client provisioning job item failed. Unexpected number of items found: '{items.Count}'. Package id: '{packageId}'. Version id: '{versionId}'. Job type: '{jobType}'. Target type: '{ProvisioningJobTargetType.Client}'. Target name: '{targetName}'.";
                    return null;
                }

                return items[0];
            }
            catch (Exception ex)
            {
                errorMessage = ex.ToLogMessage(
                    "Error on retrieving client provisioning job item. " +
                    " Package id: '{0}'. Version id: '{1}'. Job type: '{2}'. Target type: '{3}'. Target name: '{4}'.", packageId, versionId, jobType, ProvisioningJobTargetType.Client, targetName);
                return null;
            }
        }

        /// <summary>
        /// Returns every job whose TargetType is Client. As with the server list, no rows gives
        /// null with an empty errorMessage.
        /// </summary>
        public List<ProvisioningJobItem> RetrieveClientProvisioningJobItems(DatabaseDescriptor databaseDescriptor, out string errorMessage)
        {
            errorMessage = string.Empty;
            try
            {
                var parameters = new List<SqlParameter>
                {
                    new SqlParameter {ParameterName = "TargetType", SqlDbType = SqlDbType.Int, Value = ProvisioningJobTargetType.Client}
                };

                var items = _database.Query(databaseDescriptor.BuildConnectionString(), "SELECT * FROM dbo.ProvisioningJob WHERE TargetType=@TargetType", parameters, _queryHelper.GetProvisioningJobItemFrom);
                return items.Count == 0 ? null : items;
            }
            catch (Exception ex)
            {
                errorMessage = ex.ToLogMessage("Error on retrieving client provisioning job items. Target type: '{0}'.", ProvisioningJobTargetType.Client);
                return null;
            }
        }

        /// <summary>
        /// Existence check used only by SaveProvisioningJobItem. It reports its result through
        /// itemNotFound and errorMessage, and the mapped items are discarded.
        /// </summary>
        private void FindProvisioningJobItem(DatabaseDescriptor databaseDescriptor, Guid itemId, out bool itemNotFound, out string errorMessage)
        {
            errorMessage = string.Empty;
            itemNotFound = false;
            try
            {
                databaseDescriptor.Assert(DatabaseSystemName.SqlServer);
                Assertion.NotNull(itemId, () => itemId);

                var items = _database.Query(databaseDescriptor.BuildConnectionString(), "SELECT * FROM dbo.ProvisioningJob WHERE Id = @Id",
                                            new List<SqlParameter>
                                            {
                                                new SqlParameter { ParameterName = "Id", DbType = DbType.Guid, Value = itemId}
                                            }, _queryHelper.GetProvisioningJobItemFrom);

                // No row means the caller should insert. The early return keeps errorMessage
                // empty.
                if (items.Count == 0)
                {
                    itemNotFound = true;
                    return;
                }

                // Duplicates set errorMessage but leave itemNotFound false, and the caller's error
                // check runs before its flag check, so nothing is written.
                if (items.Count > 1)
                {
                    errorMessage = $"Unexpected number '{items.Count}' of provisioning job items '{itemId}' found.";
                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported as errors with itemNotFound still false, so the save
                // aborts instead of attempting an insert.
                errorMessage = ex.ToLogMessage("Error on retrieving the provisioning job item '{0}'.", itemId);
            }
        }
    }
}
