/*
 * Reads, writes and deletes configuration items in a SQLite table named Configuration, where each
 * row is identified by a group key and an item key. Each public method checks that the descriptor
 * targets SQLite, builds a connection string from it and runs parameterized SQL through the one
 * shared Database instance. Returned rows are turned into ConfigurationItem objects by
 * Instantiate. Exceptions are caught and reported through an errorMessage out parameter, and the
 * methods that return a value return null on failure. Saving first calls the single-item read to
 * decide between INSERT and UPDATE.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement.Configuration
{
  internal class SqlLiteConfigurationDataProvider : IConfigurationDataProvider
  {
    /// <summary>
    /// Created once per provider and reused by every call; each call passes the connection string
    /// built from its own descriptor.
    /// </summary>
    private readonly Database<SQLiteConnection, SQLiteCommand> _database;

    public SqlLiteConfigurationDataProvider()
    {
      _database = new Database<SQLiteConnection, SQLiteCommand>();
    }

    /// <summary>
    /// On any exception this returns null with errorMessage set, so callers can tell a failure
    /// apart from a group that has no rows.
    /// </summary>
    public IEnumerable<ConfigurationItem> RetrieveConfigurationGroup(DatabaseDescriptor databaseDescriptor, ConfigurationGroupKey groupKey,
      out string errorMessage)
    {
      errorMessage = string.Empty;
      try
      {
        // An exception from this SQLite check, or from the query, is handled by the catch below
        // and reported through errorMessage.
        databaseDescriptor.Assert(DatabaseSystemName.SQLite);
        return _database.Query(databaseDescriptor.BuildConnectionString(),
          "SELECT ConfigGroupKey, ConfigKey, ConfigValue FROM Configuration WHERE ConfigGroupKey = @GroupKey", new List<SQLiteParameter>
          {
            new()
            {
              ParameterName = "GroupKey",
              DbType = DbType.Int64,
              Value = groupKey
            }
          }, Instantiate);
      }
      catch (Exception ex)
      {
        errorMessage = ex.ToLogMessage("Error on retrieving the configuration group '{0}'.", groupKey);
        return null;
      }
    }

    /// <summary>
    /// Has three outcomes. One match returns the item with an empty errorMessage. No match returns
    /// null with itemNotFound set to true. More than one match returns null with errorMessage set.
    /// Callers need both out values to tell these apart.
    /// </summary>
    public ConfigurationItem RetrieveConfigurationItem(DatabaseDescriptor databaseDescriptor, ConfigurationGroupKey groupKey, string itemKey,
      out bool itemNotFound, out string errorMessage)
    {
      errorMessage = string.Empty;
      itemNotFound = false;
      ConfigurationItem item = null;
      try
      {
        databaseDescriptor.Assert(DatabaseSystemName.SQLite);
        Assertion.NotNullOrWhiteSpace(itemKey, () => itemKey);
        // ToList runs the query right away so the count checks below work on a finished list.
        var configurationItems = _database.Query(databaseDescriptor.BuildConnectionString(),
          "SELECT ConfigGroupKey, ConfigKey, ConfigValue FROM Configuration WHERE ConfigGroupKey = ? AND ConfigKey = ?", new List<SQLiteParameter>
          {
            new()
            {
              ParameterName = "GroupKey",
              DbType = DbType.Int64,
              Value = groupKey
            },
            new()
            {
              ParameterName = "ConfigKey",
              DbType = DbType.String,
              Value = itemKey
            }
          }, Instantiate).ToList();
        if (configurationItems.Count == 0)
        {
          itemNotFound = true;
          return null;
        }

        // Count is at least 1 at this point, so this branch means exactly one row. With 2 rows the
        // code falls through to the message below, for example "Unexpected number '2' …".
        if (configurationItems.Count <= 1)
          return configurationItems[0];

        errorMessage = string.Format(@"Unexpected number '{0}' of configuration items '{1}' found in group '{2}'.", configurationItems.Count, itemKey, groupKey);
        return null;
      }
      catch (Exception ex)
      {
        errorMessage = ex.ToLogMessage("Error on retrieving the configuration item '{0}' in group '{1}'.", itemKey, groupKey);
      }

      // Reached only through the catch block, so item is still null.
      return item;
    }

    public void SaveConfigurationItem(DatabaseDescriptor databaseDescriptor, ConfigurationItem item, out string errorMessage)
    {
      try
      {
        databaseDescriptor.Assert(DatabaseSystemName.SQLite);
        item.Assert();
        // An empty errorMessage from the lookup means it succeeded. Duplicates also set it, so
        // saving a key that is stored twice is refused. On failure, the lookup's message is
        // replaced by a save message that names the item.
        RetrieveConfigurationItem(databaseDescriptor, item.GroupKey, item.Key, out var itemNotFound, out errorMessage);
        if (!string.IsNullOrEmpty(errorMessage))
        {
          errorMessage = string.Format("Error on saving configuration item. Could not determine whether item is already stored. {0}", item.ToLogMessage());
          return;
        }

        // The lookup result chooses the statement: a missing key is inserted and an existing key
        // gets only its value updated. The check and the write run as separate executions.
        if (itemNotFound)
        {
          _database.Execute(databaseDescriptor.BuildConnectionString(),
            "INSERT INTO Configuration (ConfigGroupKey, ConfigKey, ConfigValue) VALUES (@GroupKey, @ConfigKey, @ConfigValue)",
            new List<SQLiteParameter>
            {
              new()
              {
                ParameterName = "GroupKey",
                DbType = DbType.Int64,
                Value = item.GroupKey
              },
              new()
              {
                ParameterName = "ConfigKey",
                DbType = DbType.String,
                Value = item.Key
              },
              new()
              {
                ParameterName = "ConfigValue",
                DbType = DbType.String,
                Value = item.Value
              }
            });
        }
        else
        {
          _database.Execute(databaseDescriptor.BuildConnectionString(),
            "UPDATE Configuration SET ConfigValue=@ConfigValue WHERE ConfigGroupKey = @GroupKey and ConfigKey = @ConfigKey",
            new List<SQLiteParameter>
            {
              new()
              {
                ParameterName = "GroupKey",
                DbType = DbType.Int64,
                Value = item.GroupKey
              },
              new()
              {
                ParameterName = "ConfigKey",
                DbType = DbType.String,
                Value = item.Key
              },
              new()
              {
                ParameterName = "ConfigValue",
                DbType = DbType.String,
                Value = item.Value
              }
            });
        }
      }
      catch (Exception ex)
      {
        errorMessage = ex.ToLogMessage("Error on saving configuration item. {0}", item.ToLogMessage());
      }
    }

    /// <summary>
    /// Deletes every row with the item's group and key, and only those fields are used. A delete
    /// that matches no row is not reported as an error here.
    /// </summary>
    public void DeleteConfigurationItem(DatabaseDescriptor databaseDescriptor, ConfigurationItem item, out string errorMessage)
    {
      errorMessage = string.Empty;
      try
      {
        databaseDescriptor.Assert(DatabaseSystemName.SQLite);
        item.Assert();
        _database.Execute(databaseDescriptor.BuildConnectionString(),
          "DELETE FROM Configuration WHERE ConfigGroupKey=@GroupKey AND ConfigKey=@ConfigKey",
          new List<SQLiteParameter>
          {
            new()
            {
              ParameterName = "GroupKey",
              DbType = DbType.Int64,
              Value = item.GroupKey
            },
            new()
            {
              ParameterName = "ConfigKey",
              DbType = DbType.String,
              Value = item.Key
            }
          });
      }
      catch (Exception ex)
      {
        errorMessage = ex.ToLogMessage("Error on deleting configuration item. {0}", item.ToLogMessage());
      }
    }

    /// <summary>
    /// Reads the columns by name, so each SELECT above must return all three. A failing cast throws
    /// inside the query and is reported by the calling method's catch.
    /// </summary>
    private static ConfigurationItem Instantiate(IDataRecord dataRecord)
    {
      return new ConfigurationItem
      {
        GroupKey = (ConfigurationGroupKey)dataRecord["ConfigGroupKey"],
        Key = (string)dataRecord["ConfigKey"],
        Value = (string)dataRecord["ConfigValue"]
      };
    }
  }
}
