/*
 * Reads and writes rows of the Configuration and ProvisioningJob tables in a SQL Server Compact
 * database. Each public method builds a parameterized statement and runs it through the shared
 * _database helper against the connection string from the descriptor. Failures are not thrown to
 * the caller: exceptions are caught and turned into an out error message, and the method returns
 * null or nothing. The save methods first look the row up through a private or sibling lookup and
 * then pick INSERT or UPDATE. Provisioning job SQL, parameters and row mapping come from the
 * injected query helper, while configuration SQL is written inline here.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using ProvisioningTargetType = VelnoLin.Services.ProvisioningService.Contracts.TargetType;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
  internal class CompactDataProvider : BaseDataProvider, IDataProvider
  {
    /// <summary>
    /// One Database instance serves every call; the connection string is passed in each time rather
    /// than held in the field.
    /// </summary>
    private readonly Database<SqlCeConnection, SqlCeCommand> _database = new Database<SqlCeConnection, SqlCeCommand>();
    /// <summary>
    /// Supplies the provisioning job statements, their parameter lists and the mapping from a
    /// result row to ProvisioningJobItem, so the job column layout lives in the helper, not here.
    /// </summary>
    private readonly IQueryHelper<SqlCeParameter> _queryHelper;

    public CompactDataProvider(IQueryHelper<SqlCeParameter> queryHelper)
    {
      // Rejects a missing helper at construction, so later calls can use _queryHelper without
      // checks.
      Assertion.NotNull(queryHelper, () => queryHelper);
      _queryHelper = queryHelper;
    }

    #region Configuration

    public List<ConfigurationItem> RetrieveConfigurationGroup(DatabaseDescriptor databaseDescriptor,
      ConfigurationGroupKey groupKey, out string errorMessage)
    {
      // Starts empty so callers can treat an empty message as success; only the catch block sets
      // it.
      errorMessage = String.Empty;
      try
      {
        // The check runs inside the try, so any exception it raises is reported through
        // errorMessage like a query failure instead of escaping.
        databaseDescriptor.Assert(DatabaseSystemName.SqlServerCe);

        const string selectStatement = "SELECT ConfigGroupKey, ConfigKey, ConfigValue FROM Configuration " +
                                       "WHERE ConfigGroupKey = @GroupKey";

        // The enum key is sent as an Int, matching the cast back to ConfigurationGroupKey when
        // rows are read.
        var parameters = new List<SqlCeParameter>
        {
          new SqlCeParameter {ParameterName = "GroupKey", SqlDbType = SqlDbType.Int, Value = groupKey}
        };

        // Each result row is mapped by the lambda; the ConfigGroupKey column is cast straight to
        // the enum, so it must hold an integer value of that enum.
        return _database.Query(databaseDescriptor.BuildConnectionString(),
          selectStatement, parameters, ro => new ConfigurationItem
          {
            GroupKey = (ConfigurationGroupKey) ro["ConfigGroupKey"],
            Key = (string) ro["ConfigKey"],
            Value = (string) ro["ConfigValue"]
          });
      }
      catch (Exception ex)
      {
        errorMessage = ex.ToLogMessage("Error on retrieving the configuration group '{0}'.", groupKey);
        // A null list signals failure; a group with no rows still returns an empty list from the
        // query.
        return null;
      }
    }

    /// <summary>
    /// Yields one of three outcomes: the single matching item; null with itemNotFound true; or null
    /// with errorMessage set. SaveConfigurationItem depends on telling these apart.
    /// </summary>
    public ConfigurationItem RetrieveConfigurationItem(DatabaseDescriptor databaseDescriptor,
      ConfigurationGroupKey groupKey, string itemKey, out bool itemNotFound, out string errorMessage)
    {
      errorMessage = String.Empty;
      // Reset first so a failure inside the try never leaves it reporting not found.
      itemNotFound = false;
      try
      {
        databaseDescriptor.Assert(DatabaseSystemName.SqlServerCe);
        // A null, empty or whitespace key fails here and ends in the catch block.
        Assertion.NotNullOrWhiteSpace(itemKey, () => itemKey);

        const string selectStatement = "SELECT ConfigGroupKey, ConfigKey, ConfigValue FROM Configuration " +
                                       "WHERE ConfigGroupKey = ? AND ConfigKey = ?";

        var parameters = new List<SqlCeParameter>
        {
          new SqlCeParameter {ParameterName = "GroupKey", SqlDbType = SqlDbType.Int, Value = groupKey},
          new SqlCeParameter {ParameterName = "ConfigKey", SqlDbType = SqlDbType.NVarChar, Value = itemKey}
        };

        var configurationItems = _database.Query(databaseDescriptor.BuildConnectionString(),
          selectStatement, parameters, ro => new ConfigurationItem
          {
            GroupKey = (ConfigurationGroupKey) ro["ConfigGroupKey"],
            Key = (string) ro["ConfigKey"],
            Value = (string) ro["ConfigValue"]
          });

        // Zero rows is not an error: errorMessage stays empty and only itemNotFound signals the
        // miss.
        if (configurationItems.Count == 0)
        {
          itemNotFound = true;
          return null;
        }

        // More than one row for the same group and key is reported as an error, e.g. two rows give
        // "Unexpected number '2' of configuration items ...".
        if (configurationItems.Count > 1)
        {
          errorMessage = String.Format(
            "Unexpected number '{0}' of configuration items '{1}' found in group '{2}'.", configurationItems.Count,
            itemKey, groupKey);
          return null;
        }

        return configurationItems[0];
      }
      catch (Exception ex)
      {
        errorMessage = ex.ToLogMessage("Error on retrieving the configuration item '{0}' in group '{1}'.", itemKey,
          groupKey);
        return null;
      }
    }

    /// <summary>
    /// Upserts one configuration item: look it up, then insert if absent or update its value if
    /// present.
    /// </summary>
    public void SaveConfigurationItem(DatabaseDescriptor databaseDescriptor, ConfigurationItem item,
      out string errorMessage)
    {
      try
      {
        databaseDescriptor.Assert(DatabaseSystemName.SqlServerCe);
        // Validates the item before its GroupKey and Key are used in the lookup below.
        item.Assert();

        var itemNotFound = false;
        // The lookup's errorMessage becomes this method's errorMessage, and on success it is left
        // empty.
        RetrieveConfigurationItem(databaseDescriptor, item.GroupKey, item.Key, out itemNotFound, out errorMessage);
        // A failed lookup or a duplicate row stops the save with nothing written, and the lookup's
        // own text is replaced by a message naming the item.
        if (!String.IsNullOrEmpty(errorMessage))
        {
          errorMessage = String.Format(
            "Error on saving configuration item. Could not determine whether item is already stored. {0}",
            item.ToLogMessage());
          return;
        }

        // Only a lookup that found zero rows reaches the insert.
        if (itemNotFound)
        {
          const string insertStatement = "INSERT INTO Configuration (ConfigGroupKey, ConfigKey, ConfigValue) " +
                                         "VALUES (@GroupKey, @ConfigKey, @ConfigValue)";

          var parameters = new List<SqlCeParameter>
          {
            new SqlCeParameter {ParameterName = "GroupKey", SqlDbType = SqlDbType.Int, Value = item.GroupKey},
            new SqlCeParameter {ParameterName = "ConfigKey", SqlDbType = SqlDbType.NVarChar, Value = item.Key},
            new SqlCeParameter {ParameterName = "ConfigValue", SqlDbType = SqlDbType.NVarChar, Value = item.Value}
          };

          _database.Execute(databaseDescriptor.BuildConnectionString(), insertStatement, parameters);
        }
        else
        {
          // Only ConfigValue changes; group and key act as the match, so the row keeps its
          // identity.
          const string updateStatement = "UPDATE Configuration SET ConfigValue=@ConfigValue " +
                                         "WHERE ConfigGroupKey = @GroupKey and ConfigKey = @ConfigKey";
          var parameters = new List<SqlCeParameter>
          {
            new SqlCeParameter {ParameterName = "GroupKey", SqlDbType = SqlDbType.Int, Value = item.GroupKey},
            new SqlCeParameter {ParameterName = "ConfigKey", SqlDbType = SqlDbType.NVarChar, Value = item.Key},
            new SqlCeParameter {ParameterName = "ConfigValue", SqlDbType = SqlDbType.NVarChar, Value = item.Value}
          };

          _database.Execute(databaseDescriptor.BuildConnectionString(), updateStatement, parameters);
        }
      }
      catch (Exception ex)
      {
        errorMessage = ex.ToLogMessage("Error on saving configuration item. {0}", item.ToLogMessage());
      }
    }

    /// <summary>
    /// Deletes by group and key without first checking that the row exists.
    /// </summary>
    public void DeleteConfigurationItem(DatabaseDescriptor databaseDescriptor, ConfigurationItem item,
      out string errorMessage)
    {
      errorMessage = String.Empty;
      try
      {
        databaseDescriptor.Assert(DatabaseSystemName.SqlServerCe);
        item.Assert();

        const string deleteStatement = "DELETE FROM Configuration WHERE ConfigGroupKey=@GroupKey " +
                                       "AND ConfigKey=@ConfigKey";

        var parameters = new List<SqlCeParameter>
        {
          new SqlCeParameter {ParameterName = "GroupKey", SqlDbType = SqlDbType.Int, Value = item.GroupKey},
          new SqlCeParameter {ParameterName = "ConfigKey", SqlDbType = SqlDbType.NVarChar, Value = item.Key}
        };

        _database.Execute(databaseDescriptor.BuildConnectionString(), deleteStatement, parameters);
      }
      catch (Exception ex)
      {
        errorMessage = ex.ToLogMessage("Error on deleting configuration item. {0}", item.ToLogMessage());
      }
    }

    #endregion

    #region Provisioning Job

    /// <summary>
    /// Upserts a job item with the same look-up-then-write pattern, keyed on the item's Id instead
    /// of group and key.
    /// </summary>
    public void SaveProvisioningJobItem(DatabaseDescriptor databaseDescriptor, ProvisioningJobItem item,
      out string errorMessage)
    {
      try
      {
        databaseDescriptor.Assert(DatabaseSystemName.SqlServerCe);
        item.Assert();

        var itemNotFound = false;
        // Sets errorMessage on every path, so the out parameter is always assigned before the
        // method returns.
        FindProvisioningJobItem(databaseDescriptor, item.Id, out itemNotFound, out errorMessage);
        // A lookup error, including more than one row with this Id, aborts the save before any
        // write.
        if (!String.IsNullOrEmpty(errorMessage))
        {
          errorMessage = String.Format(
            "Error on saving provisioning job item. Could not determine whether item is already stored. {0}",
            item.ToLogMessage());
          return;
        }

        // The descriptors are built once from the item and feed whichever statement is chosen
        // below.
        var parameterDescriptors = _queryHelper.GetParameterDescriptorsFrom(item);
        if (itemNotFound)
        {
          string insertStatement;
          List<SqlCeParameter> parameters;
          // The helper produces both the statement text and the matching parameter list, so they
          // stay in step.
          _queryHelper.BuildInsertJobItemQuery(parameterDescriptors, out insertStatement, out parameters);
          _database.Execute(databaseDescriptor.BuildConnectionString(), insertStatement, parameters);
        }
        else
        {
          string updateStatement;
          List<SqlCeParameter> parameters;
          _queryHelper.BuildUpdateJobItemQuery(parameterDescriptors, out updateStatement, out parameters);
          _database.Execute(databaseDescriptor.BuildConnectionString(), updateStatement, parameters);
        }
      }
      catch (Exception ex)
      {
        errorMessage = ex.ToLogMessage("Error on saving provisioning job item. {0}", item.ToLogMessage());
      }
    }

    /// <summary>
    /// Deletes the job row with this Id without checking first that it exists.
    /// </summary>
    public void DeleteProvisioningJobItem(DatabaseDescriptor databaseDescriptor, Guid itemId, out string errorMessage)
    {
      errorMessage = String.Empty;
      try
      {
        databaseDescriptor.Assert(DatabaseSystemName.SqlServerCe);
        Assertion.NotNull(itemId, () => itemId);

        const string deleteStatement = "DELETE FROM ProvisioningJob WHERE Id=@Id";
        var parameters = new List<SqlCeParameter>
        {
          new SqlCeParameter {ParameterName = "Id", SqlDbType = SqlDbType.UniqueIdentifier, Value = itemId}
        };

        _database.Execute(databaseDescriptor.BuildConnectionString(), deleteStatement, parameters);
      }
      catch (Exception ex)
      {
        errorMessage = ex.ToLogMessage("Error on deleting provisioning job item with id. {0}", itemId);
      }
    }

    /// <summary>
    /// Finds the single server-targeted job for a package, version and job type. A null return with
    /// an empty errorMessage means no row matched; null with a message means a failure.
    /// </summary>
    public ProvisioningJobItem RetrieveServerProvisioningJobItem(DatabaseDescriptor databaseDescriptor,
      Guid packageId, Guid versionId, int jobType, out string errorMessage)
    {
      errorMessage = String.Empty;
      try
      {
        // SELECT * leaves it to the helper's row mapping to decide which columns are read.
        const string selectStatement = "SELECT * FROM ProvisioningJob " +
                                       "WHERE PackageId=@PackageId AND VersionId=@VersionId " +
                                       "AND JobType=@JobType AND TargetType=@TargetType";
        var parameters = new List<SqlCeParameter>
        {
          new SqlCeParameter {ParameterName = "PackageId", DbType = DbType.Guid, Value = packageId},
          new SqlCeParameter {ParameterName = "VersionId", DbType = DbType.Guid, Value = versionId},
          new SqlCeParameter {ParameterName = "JobType", SqlDbType = SqlDbType.Int, Value = jobType},
          new SqlCeParameter {ParameterName = "TargetType", SqlDbType = SqlDbType.Int, Value = (int) ProvisioningTargetType.Server},
        };

        var jobItems = _database.Query(databaseDescriptor.BuildConnectionString(), selectStatement, parameters,
          ro => _queryHelper.GetProvisioningJobItemFrom(ro));

        if (jobItems.Count == 0)
        {
          // No match returns null without setting errorMessage.
          return null;
        }

        // A second row for the same package, version, job type and target type counts as an error,
        // not a pick-first.
        if (jobItems.Count > 1)
        {
          errorMessage = String.Format(
            "Retrieving server provisioning job item failed. Unexpected number of items found: '{0}'. Job type: '{1}'. Target type: '{2}'.",
            jobItems.Count, jobType, (int) ProvisioningTargetType.Server);
          return null;
        }

        return jobItems[0];
      }
      catch (Exception ex)
      {
        errorMessage = ex.ToLogMessage(
          "Error on retrieving server provisioning job item. Job type: '{0}'. Target type: '{1}'.", jobType,
          (int) ProvisioningTargetType.Server);
        return null;
      }
    }

    /// <summary>
    /// Returns every server-targeted job, or null when there are none, so callers must not expect
    /// an empty list.
    /// </summary>
    public List<ProvisioningJobItem> RetrieveServerProvisioningJobItems(DatabaseDescriptor databaseDescriptor,
      out string errorMessage)
    {
      errorMessage = String.Empty;
      try
      {
        const string selectStatement = "SELECT * FROM ProvisioningJob WHERE TargetType=@TargetType";
        var parameters = new List<SqlCeParameter>
        {
          new SqlCeParameter {ParameterName = "TargetType", SqlDbType = SqlDbType.Int, Value = (int) ProvisioningTargetType.Server},
        };

        var jobItems = _database.Query(databaseDescriptor.BuildConnectionString(), selectStatement, parameters,
          ro => _queryHelper.GetProvisioningJobItemFrom(ro));

        if (jobItems.Count == 0)
        {
          // An empty result becomes null, which looks the same as the catch path apart from
          // errorMessage being empty.
          return null;
        }

        return jobItems;
      }
      catch (Exception ex)
      {
        errorMessage = ex.ToLogMessage(
          "Error on retrieving server provisioning job item. Target type: '{0}'.", (int) ProvisioningTargetType.Server);
        return null;
      }
    }

    /// <summary>
    /// Client counterpart of the server lookup, narrowed further by the Target name column.
    /// </summary>
    public ProvisioningJobItem RetrieveClientProvisioningJobItem(DatabaseDescriptor databaseDescriptor, Guid packageId,
      Guid versionId, int jobType, string targetName, out string errorMessage)
    {
      errorMessage = String.Empty;
      try
      {
        const string selectStatement = "SELECT * FROM ProvisioningJob " +
                                       "WHERE PackageId=@PackageId AND VersionId=@VersionId " +
                                       "AND JobType=@JobType AND TargetType=@TargetType AND Target=@Target";
        var parameters = new List<SqlCeParameter>
        {
          new SqlCeParameter {ParameterName = "PackageId", DbType = DbType.Guid, Value = packageId},
          new SqlCeParameter {ParameterName = "VersionId", DbType = DbType.Guid, Value = versionId},
          new SqlCeParameter {ParameterName = "JobType", SqlDbType = SqlDbType.Int, Value = jobType},
          new SqlCeParameter {ParameterName = "TargetType", SqlDbType = SqlDbType.Int, Value = (int) ProvisioningTargetType.Client},
          new SqlCeParameter {ParameterName = "Target", SqlDbType = SqlDbType.NVarChar, Value = targetName}
        };

        var jobItems = _database.Query(databaseDescriptor.BuildConnectionString(), selectStatement, parameters,
          ro => _queryHelper.GetProvisioningJobItemFrom(ro));

        if (jobItems.Count == 0)
        {
          return null;
        }

        if (jobItems.Count > 1)
        {
          errorMessage = String.Format(
            "Retrieving client provisioning job item failed. Unexpected number of items found: '{0}'. Job type: '{1}'. Target type: '{2}'.",
            jobItems.Count, jobType, (int) ProvisioningTargetType.Client);
          return null;
        }

        return jobItems[0];
      }
      catch (Exception ex)
      {
        errorMessage = ex.ToLogMessage(
          "Error on retrieving client provisioning job item. Job type: '{0}'. Target type: '{1}'.", jobType,
          (int) ProvisioningTargetType.Client);
        return null;
      }
    }

    /// <summary>
    /// Returns every client-targeted job, or null when there are none.
    /// </summary>
    public List<ProvisioningJobItem> RetrieveClientProvisioningJobItems(DatabaseDescriptor databaseDescriptor,
      out string errorMessage)
    {
      errorMessage = String.Empty;
      errorMessage = String.Empty;
      try
      {
        const string selectStatement = "SELECT * FROM ProvisioningJob WHERE TargetType=@TargetType";
        var parameters = new List<SqlCeParameter>
        {
          new SqlCeParameter {ParameterName = "TargetType", SqlDbType = SqlDbType.Int, Value = (int) ProvisioningTargetType.Client},
        };

        var jobItems = _database.Query(databaseDescriptor.BuildConnectionString(), selectStatement, parameters,
          ro => _queryHelper.GetProvisioningJobItemFrom(ro));

        if (jobItems.Count == 0)
        {
          // As with the server list, no rows give null with an empty errorMessage.
          return null;
        }

        return jobItems;
      }
      catch (Exception ex)
      {
        errorMessage = ex.ToLogMessage(
          "Error on retrieving client provisioning job item. Target type: '{0}'.", (int) ProvisioningTargetType.Client);
        return null;
      }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Reports only whether a job row with this Id exists; the mapped items are discarded. Exactly
    /// one row leaves both outputs at their defaults: itemNotFound false and errorMessage empty.
    /// </summary>
    private void FindProvisioningJobItem(DatabaseDescriptor databaseDescriptor, Guid itemId, out bool itemNotFound,
      out string errorMessage)
    {
      errorMessage = String.Empty;
      itemNotFound = false;
      try
      {
        databaseDescriptor.Assert(DatabaseSystemName.SqlServerCe);
        Assertion.NotNull(itemId, () => itemId);

        const string selectStatement = "SELECT * FROM ProvisioningJob WHERE Id = @Id";
        var parameters = new List<SqlCeParameter>
        {
          new SqlCeParameter {ParameterName = "Id", DbType = DbType.Guid, Value = itemId}
        };

        var jobItems = _database.Query(databaseDescriptor.BuildConnectionString(), selectStatement, parameters,
          ro => _queryHelper.GetProvisioningJobItemFrom(ro));
        // Zero rows set itemNotFound and leave errorMessage empty, which sends
        // SaveProvisioningJobItem to the insert branch.
        if (jobItems.Count == 0)
        {
          itemNotFound = true;
          return;
        }

        // Several rows leave itemNotFound false but set errorMessage, which makes the caller abort
        // rather than update.
        if (jobItems.Count > 1)
        {
          errorMessage = String.Format("Unexpected number '{0}' of provisioning job items '{1}'.", jobItems.Count,
            itemId);
        }
      }
      catch (Exception ex)
      {
        errorMessage = ex.ToLogMessage("Error on finding the provisioning job item '{0}'.", itemId);
      }
    }

    #endregion
  }
}
