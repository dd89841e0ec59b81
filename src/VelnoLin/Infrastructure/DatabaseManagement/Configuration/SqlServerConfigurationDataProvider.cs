/*
 * Reads, inserts, updates and deletes rows of the dbo.Configuration table on SQL Server, where a
 * row is found by its integer group key and its string item key. Each public method checks that
 * the descriptor targets SQL Server, builds a parameterized statement and runs it through one
 * shared Database<SqlConnection, SqlCommand> helper, using the connection string built from the
 * descriptor. Exceptions raised inside the methods are caught and reported through the
 * errorMessage out parameter, with null returned where a result is expected. Saving calls the
 * single-item lookup first and uses its outcome to choose between INSERT and UPDATE.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

#endregion

namespace VelnoLin.Infrastructure.DatabaseManagement.Configuration
{
    /// <summary>
    /// Every statement uses parameters rather than string concatenation, so keys and values reach
    /// the server as typed parameter values.
    /// </summary>
    internal class SqlServerConfigurationDataProvider : IConfigurationDataProvider
    {
        /// <summary>
        /// Created once in the constructor and used by all four methods; the target database is
        /// chosen on each call by the connection string passed in.
        /// </summary>
        private readonly Database<SqlConnection, SqlCommand> _database;

        #region Construction

        public SqlServerConfigurationDataProvider()
        {
            _database = new Database<SqlConnection, SqlCommand>();
        }

        #endregion

        #region member IConfigurationDataProvider

        /// <summary>
        ///     Retrieves all configuration items within the given configuration group.
        /// </summary>
        /// <param name="databaseDescriptor">Database descriptor.</param>
        /// <param name="groupKey">Group key.</param>
        /// <returns>List of configuration items within the given group.</returns>
        public IEnumerable<ConfigurationItem> RetrieveConfigurationGroup(DatabaseDescriptor databaseDescriptor,
            ConfigurationGroupKey groupKey,
            out string errorMessage)
        {
            // Success leaves this empty, which is what callers such as SaveConfigurationItem test
            // with string.IsNullOrEmpty.
            errorMessage = string.Empty;

            try
            {
                // This check sits inside the try, so if it throws, the catch below turns it into
                // errorMessage instead of letting it propagate.
                databaseDescriptor.Assert(DatabaseSystemName.SqlServer);

                var statement =
                    "SELECT ConfigGroupKey, ConfigKey, ConfigValue FROM dbo.Configuration WHERE ConfigGroupKey = @GroupKey";
                var parameterList = new List<SqlParameter>
                {
                    new()
                    {
                        // The enum value is sent as an Int, which matches the cast back to
                        // ConfigurationGroupKey when each row is read.
                        ParameterName = "GroupKey",
                        SqlDbType = SqlDbType.Int,
                        Value = groupKey
                    }
                };

                // Each record becomes one ConfigurationItem; a NULL in ConfigKey or ConfigValue
                // makes the string cast throw, and that exception ends in the catch.
                return _database.Query(databaseDescriptor.BuildConnectionString(), statement, parameterList,
                    dataRecord => new ConfigurationItem
                    {
                        GroupKey = (ConfigurationGroupKey)dataRecord["ConfigGroupKey"],
                        Key = (string)dataRecord["ConfigKey"],
                        Value = (string)dataRecord["ConfigValue"]
                    });
            }
            catch (Exception e)
            {
                errorMessage =
                    e.ToLogMessage("Error on retrieving the configuration group '{0}'.", groupKey);
                // A null result, not an empty sequence, marks failure, so callers must check
                // errorMessage or null before they enumerate.
                return null;
            }
        }

        /// <summary>
        ///     Retrieves the configuration item with the given item key existing within the given configuration group.
        /// </summary>
        /// <param name="databaseDescriptor">Database descriptor</param>
        /// <param name="groupKey">Group key.</param>
        /// <param name="itemKey">Item key.</param>
        /// <param name="itemNotFound">Indicates if configuration item is not found</param>
        /// <returns>Retrieved configuration item.</returns>
        public ConfigurationItem RetrieveConfigurationItem(DatabaseDescriptor databaseDescriptor,
            ConfigurationGroupKey groupKey,
            string itemKey, out bool itemNotFound,
            out string errorMessage)
        {
            errorMessage = string.Empty;
            // Both flags start in their success state, so a failure sets at most one of them:
            // itemNotFound or errorMessage.
            itemNotFound = false;
            ConfigurationItem configurationItem = null;

            try
            {
                databaseDescriptor.Assert(DatabaseSystemName.SqlServer);
                // A null, empty or whitespace key is rejected before any database round trip, and
                // the rejection goes through the same catch.
                Assertion.NotNullOrWhiteSpace(itemKey, () => itemKey);

                var statement =
                    "SELECT ConfigGroupKey, ConfigKey, ConfigValue FROM dbo.Configuration WHERE ConfigGroupKey = @GroupKey AND ConfigKey = @ConfigKey";
                var parameterList = new List<SqlParameter>
                {
                    new()
                    {
                        ParameterName = "GroupKey",
                        SqlDbType = SqlDbType.Int,
                        Value = groupKey
                    },
                    new()
                    {
                        ParameterName = "ConfigKey",
                        SqlDbType = SqlDbType.NVarChar,
                        Value = itemKey
                    }
                };

                var configurationItems = _database.Query(databaseDescriptor.BuildConnectionString(), statement,
                    parameterList,
                    dataRecord => new ConfigurationItem
                    {
                        GroupKey = (ConfigurationGroupKey)dataRecord["ConfigGroupKey"],
                        Key = (string)dataRecord["ConfigKey"],
                        Value = (string)dataRecord["ConfigValue"]
                    });
                // The row count gives three outcomes: 1 row returns the item; 0 rows set
                // itemNotFound and leave errorMessage empty; 2 or more rows, for example 3, set
                // the message "Unexpected number '3' ..." and leave itemNotFound false, with null
                // returned in both failing cases.
                if (configurationItems.Count == 1)
                {
                    configurationItem = configurationItems[0];
                }
                else if (configurationItems.Count == 0) itemNotFound = true;
                else
                {
                    errorMessage = string.Format(
                        "Unexpected number '{0}' of configuration items '{1}' found in group '{2}'.",
                        configurationItems.Count, itemKey, groupKey);
                    // The null is explicit so that duplicates never return one row picked at
                    // random.
                    configurationItem = null;
                }
            }
            catch (Exception e)
            {
                errorMessage =
                    e.ToLogMessage("Error on retrieving the configuration item '{0}' in group '{1}'.", itemKey,
                        groupKey);
                // Exceptions from the checks or the query reach this point; itemNotFound stays
                // false, so an error is never mistaken for a missing row.
                configurationItem = null;
            }

            // The single return lets every branch above share one exit, with the out values
            // already set.
            return configurationItem;
        }

        /// <summary>
        ///     Saves the given configuration item.
        /// </summary>
        /// <param name="databaseDescriptor">Database descriptor.</param>
        /// <param name="item">Configuration item to be saved.</param>
        public void SaveConfigurationItem(DatabaseDescriptor databaseDescriptor,
            ConfigurationItem item, out string errorMessage)
        {
            // errorMessage is not cleared here because the lookup call below always assigns it,
            // and if an earlier check throws, the catch assigns it instead.
            try
            {
                databaseDescriptor.Assert(DatabaseSystemName.SqlServer);
                item.Assert();

                // Check if there is already a configuration item existing for the given key within the given group

                RetrieveConfigurationItem(databaseDescriptor, item.GroupKey, item.Key,
                    out var itemNotFound,
                    out errorMessage);
                // An empty message means the lookup ran and found either no row or exactly one, so
                // the branches below are exhaustive; duplicate rows or a failed query fall to the
                // else branch.
                if (string.IsNullOrEmpty(errorMessage))
                {
                    if (itemNotFound)
                    {
                        // A new item gets a new row with all three columns.
                        var statement =
                            "INSERT INTO dbo.Configuration (ConfigGroupKey, ConfigKey, ConfigValue) VALUES (@GroupKey, @ConfigKey, @ConfigValue)";
                        var parameterList = new List<SqlParameter>
                        {
                            new()
                            {
                                ParameterName = "GroupKey",
                                SqlDbType = SqlDbType.Int,
                                Value = item.GroupKey
                            },
                            new()
                            {
                                ParameterName = "ConfigKey",
                                SqlDbType = SqlDbType.NVarChar,
                                Value = item.Key
                            },
                            new()
                            {
                                ParameterName = "ConfigValue",
                                SqlDbType = SqlDbType.NVarChar,
                                Value = item.Value
                            }
                        };

                        // The insert runs on a separate call from the lookup, so the existence
                        // check and the write are not one atomic step.
                        _database.Execute(databaseDescriptor.BuildConnectionString(), statement, parameterList);
                    }
                    else
                    {
                        // Only ConfigValue changes; the group key and item key identify the row
                        // that the lookup just found.
                        var statement =
                            "UPDATE dbo.Configuration SET ConfigValue=@ConfigValue WHERE ConfigGroupKey = @GroupKey and ConfigKey = @ConfigKey";
                        var parameterList = new List<SqlParameter>
                        {
                            new()
                            {
                                ParameterName = "GroupKey",
                                SqlDbType = SqlDbType.Int,
                                Value = item.GroupKey
                            },
                            new()
                            {
                                ParameterName = "ConfigKey",
                                SqlDbType = SqlDbType.NVarChar,
                                Value = item.Key
                            },
                            new()
                            {
                                ParameterName = "ConfigValue",
                                SqlDbType = SqlDbType.NVarChar,
                                Value = item.Value
                            }
                        };

                        _database.Execute(databaseDescriptor.BuildConnectionString(), statement, parameterList);
                    }
                }
                else
                {
                    // The lookup's message is appended after the item's own description, so a
                    // duplicate-row report ends as "... Could not determine whether item is
                    // already stored. <item> Unexpected number '2' ...".
                    errorMessage = string.Format(
                        "Error on saving configuration item. Could not determine whether item is already stored. {0} {1}",
                        item.ToLogMessage(), errorMessage);
                }
            }
            catch (Exception e)
            {
                // This replaces any message the lookup may already have set, so only the exception
                // from the insert or update is reported.
                errorMessage = e
                    .ToLogMessage("Error on saving configuration item. {0}", item.ToLogMessage());
            }
        }

        /// <summary>
        ///     Deletes the configuration item with the given item key existing within the given configuration group.
        /// </summary>
        /// <param name="databaseDescriptor">Database descriptor.</param>
        /// <param name="item">Configuration item to be deleted.</param>
        public void DeleteConfigurationItem(DatabaseDescriptor databaseDescriptor,
            ConfigurationItem item, out string errorMessage)
        {
            // Cleared first because, unlike saving, no call below assigns it on the success path.
            errorMessage = string.Empty;

            try
            {
                databaseDescriptor.Assert(DatabaseSystemName.SqlServer);

                // Only GroupKey and Key are used below; item.Assert may still reject an item for
                // other reasons before any delete runs.
                item.Assert();

                var statement =
                    "DELETE FROM dbo.Configuration WHERE ConfigGroupKey=@GroupKey AND ConfigKey=@ConfigKey";
                var parameterList = new List<SqlParameter>
                {
                    new()
                    {
                        ParameterName = "GroupKey",
                        SqlDbType = SqlDbType.Int,
                        Value = item.GroupKey
                    },
                    new()
                    {
                        ParameterName = "ConfigKey",
                        SqlDbType = SqlDbType.NVarChar,
                        Value = item.Key
                    }
                };

                // No lookup runs first; the statement removes every row matching the pair, and
                // only an exception sets errorMessage.
                _database.Execute(databaseDescriptor.BuildConnectionString(), statement, parameterList);
            }
            catch (Exception e)
            {
                // item.ToLogMessage runs inside the catch, so the message describes the item whose
                // delete failed.
                errorMessage = e.ToLogMessage("Error on deleting configuration item. {0}", item.ToLogMessage());
            }
        }

        #endregion
    }
}
