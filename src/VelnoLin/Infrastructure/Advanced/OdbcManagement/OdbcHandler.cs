/*
 * Reads, creates, checks and deletes SQL Server ODBC system data source entries in the registry,
 * using RegistryHandler for every registry access. Querying walks the 64-bit and then the 32-bit
 * registry view. In each view it lists the value names under the data sources collection key and
 * keeps those whose driver name is "SQL SERVER". For each one kept, it reads four string values
 * into a descriptor. Creating writes the collection key, the item value that names the driver, the
 * per-source key and then four values, stopping at the first failure. Most failures come back as
 * out error strings or warnings rather than as exceptions.
 */
namespace VelnoLin.Infrastructure.Advanced.OdbcManagement
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  using Microsoft.Win32;

  using VelnoLin.Infrastructure.Core;
  using VelnoLin.Infrastructure.Core.Assertions;
  using VelnoLin.Infrastructure.Core.WindowsRegistry;

  public class OdbcHandler
  {
    /// <summary>
    /// errorMessage stays empty unless an exception escapes the loop, while per-view and per-value
    /// problems go to warnings, so a caller can get partial results, warnings and an empty
    /// errorMessage together.
    /// </summary>
    public List<SqlServerDatasourceDescriptor> QuerySqlServerSystemDatasources(
      out string errorMessage,
      ICollection<string> warnings)
    {
      // The populate step adds to warnings without a null check, so a null collection is rejected
      // here before any registry access.
      Assertion.NotNull(warnings, () => warnings);

      errorMessage = string.Empty;
      var result = new List<SqlServerDatasourceDescriptor>();

      try
      {
        // Both entries have IsQueryable true, so the Where keeps both; 64-bit descriptors come
        // first in the result. A source registered in both views yields two descriptors that
        // differ only in architecture.
        foreach (var entry in new[]
        {
          new { RegistryView = RegistryView.Registry64, ProcessorArchitecture = ProcessorArchitecture.X64, IsQueryable = true },
          new { RegistryView = RegistryView.Registry32, ProcessorArchitecture = ProcessorArchitecture.X86, IsQueryable = true }
        }.Where(x => x.IsQueryable))
        {
          this.PopulateSqlServerSystemDatasourcesByOperatingSystem(
            result,
            entry.RegistryView,
            entry.ProcessorArchitecture,
            warnings);
        }
      }
      catch (Exception exception)
      {
        // The exception ends both loops, and the result still holds whatever descriptors were
        // added before it was thrown.
        errorMessage = $"{exception.GetType().FullName} on querying SQL Server ODBC system datasources. {exception.Message}";
      }

      return result;
    }

    private void PopulateSqlServerSystemDatasourcesByOperatingSystem(
      ICollection<SqlServerDatasourceDescriptor> descriptorList,
      RegistryView registryView,
      ProcessorArchitecture processorArchitecture,
      ICollection<string> warnings)
    {
      // Only errorMessage is checked after this call; the keyNotFound it sets is overwritten below
      // without being read.
      var datasourceNames =
        RegistryHandler.QueryValueNames(
          RegistryHive.LocalMachine,
          registryView,
          DatasourceRegistryDescriptor.DataSourcesCollection,
          out var keyNotFound,
          out var errorMessage);

      if (!string.IsNullOrEmpty(errorMessage))
      {
        warnings.Add(
          $"Querying SQL Server ODBC system datasources failed. Processorarchitecture: '{processorArchitecture}'. {errorMessage}");
        // Returning skips only this view; the caller goes on to the next view.
        return;
      }

      foreach (var datasourceName in datasourceNames)
      {
        // The value under the collection key, named after the data source, holds the driver name;
        // CreateDataSource writes the same value.
        var driverName = RegistryHandler.ReadStringValue(
          RegistryHive.LocalMachine,
          registryView,
          $@"{DatasourceRegistryDescriptor.DataSourcesCollection}\{datasourceName}",
          out keyNotFound,
          out var valueNotFound,
          out errorMessage);

        // A failed read adds a warning but does not skip the entry; the driver-name test below
        // decides whether the entry is skipped.
        if (keyNotFound || valueNotFound || !string.IsNullOrEmpty(errorMessage))
        {
          warnings.Add(
            $"Querying SQL Server ODBC system datasources failed. Datasource: {datasourceName}. Processor: '{processorArchitecture}'. {errorMessage}");
        }

        // Matching ignores case under the current culture, so "sql server" matches, but a driver
        // name with any extra text does not.
        if (!string.Equals(driverName, "SQL SERVER", StringComparison.CurrentCultureIgnoreCase))
        {
          continue;
        }

        var descriptor = new SqlServerDatasourceDescriptor(
          new DatasourceIdentifier(
            datasourceName,
            DatasourceType.System,
            processorArchitecture));

        // Each tuple pairs a value path from descriptor.Registry with a setter and a property
        // name, so one loop reads all four values in the same way.
        foreach (var (getValue, setValue, propertyName) in new[]
        {
          (descriptor.Registry.DriverValue, new Action<string>(driverPath => descriptor.DriverPath = driverPath), nameof(descriptor.DriverPath)),
          (descriptor.Registry.DescriptionValue, new Action<string>(description => descriptor.Description = description), nameof(descriptor.Description)),
          (descriptor.Registry.ServerValue, new Action<string>(serverUri => descriptor.ServerUri = serverUri), nameof(descriptor.ServerUri)),
          (descriptor.Registry.DatabaseValue, new Action<string>(database => descriptor.Database = database), nameof(descriptor.Database))
        })
        {
          var value = RegistryHandler.ReadStringValue(
            RegistryHive.LocalMachine,
            registryView,
            getValue,
            out keyNotFound,
            out valueNotFound,
            out errorMessage);

          if (keyNotFound || valueNotFound || !string.IsNullOrEmpty(errorMessage))
          {
            warnings.Add(
              $"Querying SQL Server ODBC system datasources failed. Value path and name: '{getValue}'. Datasource: {datasourceName}. Processor: '{processorArchitecture}'. {errorMessage}");
            // A missing value becomes null, and its property name is recorded so callers can tell
            // unread values from values that were read; the descriptor is still kept.
            setValue(null);
            descriptor.KeysPopulatedWithDefaultValues.Add(propertyName);
            continue;
          }

          setValue(value);
        }

        // The descriptor is added even when some or all of its four values failed to read.
        descriptorList.Add(descriptor);
      }
    }

    /// <summary>
    /// The steps run in order and return at the first failure with a message naming the step and
    /// the descriptor. Earlier writes stay in the registry and nothing is undone. On success,
    /// errorMessage holds whatever the last write left.
    /// </summary>
    public void CreateDataSource(
      SqlServerDatasourceDescriptor descriptor,
      out string errorMessage)
    {
      try
      {
        // Assert runs inside the try, so an assertion exception becomes the catch message instead
        // of reaching the caller.
        descriptor.Assert();

        // The collection key must exist before the item value can be written to it.
        RegistryHandler.CreateKey(
          descriptor.Identifier.Registry.Hive,
          descriptor.Identifier.Registry.View,
          DatasourceRegistryDescriptor.DataSourcesCollection,
          out errorMessage);
        if (!string.IsNullOrEmpty(errorMessage))
        {
          errorMessage = $"Creating registry key '{DatasourceRegistryDescriptor.DataSourcesCollection}' failed. {errorMessage} {descriptor}";
          return;
        }

        // This value maps the data source name to the driver name, and it is the value the query
        // side reads to pick out SQL Server sources.
        RegistryHandler.WriteStringValue(
          descriptor.Identifier.Registry.Hive,
          descriptor.Identifier.Registry.View,
          descriptor.Identifier.Registry.DataSourceItemValue,
          descriptor.DriverName,
          out var keyNotFound,
          out errorMessage);
        if (keyNotFound || !string.IsNullOrEmpty(errorMessage))
        {
          errorMessage = $"Creating registry value '{descriptor.Identifier.Registry.DataSourceItemValue}' failed. {errorMessage} {descriptor}";
          return;
        }

        // The per-source key is created before its values are written, so the writes below can
        // find it.
        RegistryHandler.CreateKey(
          descriptor.Identifier.Registry.Hive,
          descriptor.Identifier.Registry.View,
          descriptor.Identifier.Registry.DataSourceKey,
          out errorMessage);
        if (!string.IsNullOrEmpty(errorMessage))
        {
          errorMessage = $"Creating registry key '{descriptor.Identifier.Registry.DataSourceKey}' failed. {errorMessage} {descriptor}";
          return;
        }

        // Writes go in the order driver path, server, description, database; each value stands
        // alone, so the order only decides which failure is reported first.
        RegistryHandler.WriteStringValue(
          descriptor.Identifier.Registry.Hive,
          descriptor.Identifier.Registry.View,
          descriptor.Registry.DriverValue,
          descriptor.DriverPath,
          out keyNotFound,
          out errorMessage);
        if (keyNotFound || !string.IsNullOrEmpty(errorMessage))
        {
          errorMessage = $"Creating registry value '{descriptor.Registry.DriverValue}' failed. {errorMessage} {descriptor}";
          return;
        }

        RegistryHandler.WriteStringValue(
          descriptor.Identifier.Registry.Hive,
          descriptor.Identifier.Registry.View,
          descriptor.Registry.ServerValue,
          descriptor.ServerUri,
          out keyNotFound,
          out errorMessage);
        if (keyNotFound || !string.IsNullOrEmpty(errorMessage))
        {
          errorMessage = $"Creating registry value '{descriptor.Registry.ServerValue}' failed. {errorMessage} {descriptor}";
          return;
        }

        RegistryHandler.WriteStringValue(
          descriptor.Identifier.Registry.Hive,
          descriptor.Identifier.Registry.View,
          descriptor.Registry.DescriptionValue,
          descriptor.Description,
          out keyNotFound,
          out errorMessage);
        if (keyNotFound || !string.IsNullOrEmpty(errorMessage))
        {
          errorMessage = $"Creating registry value '{descriptor.Registry.DescriptionValue}' failed. {errorMessage} {descriptor}";
          return;
        }

        RegistryHandler.WriteStringValue(
          descriptor.Identifier.Registry.Hive,
          descriptor.Identifier.Registry.View,
          descriptor.Registry.DatabaseValue,
          descriptor.Database,
          out keyNotFound,
          out errorMessage);
        // As the last step, there is no return here; the message set here is the result.
        if (keyNotFound || !string.IsNullOrEmpty(errorMessage))
        {
          errorMessage = $"Creating registry value '{descriptor.Registry.DatabaseValue}' failed. {errorMessage} {descriptor}";
        }
      }
      catch (Exception exception)
      {
        errorMessage = $"{exception.GetType().FullName} on creating SQL Server ODBC datasource. {descriptor} {exception.Message}";
      }
    }

    /// <summary>
    /// True only when TryFindKey returns true. A null result, meaning the lookup could not decide,
    /// becomes false, so callers need errorMessage to tell "absent" from "failed". Assert runs
    /// outside any try, so its exceptions reach the caller.
    /// </summary>
    public bool DoesDataSourceExist(
      DatasourceIdentifier identifier,
      out string errorMessage)
    {
      identifier.Assert();

      errorMessage = string.Empty;

      var found = RegistryHandler.TryFindKey(
        identifier.Registry.Hive,
        identifier.Registry.View,
        identifier.Registry.DataSourceKey,
        out errorMessage);

      return found ?? false;
    }

    /// <summary>
    /// Deletes the per-source key, then the item value under the collection key. If either is
    /// already missing, that counts as success rather than failure.
    /// </summary>
    public void DeleteDataSource(DatasourceIdentifier identifier, out string errorMessage)
    {
      try
      {
        identifier.Assert();

        // Deleting the data source key.
        RegistryHandler.DeleteKey(
          identifier.Registry.Hive,
          identifier.Registry.View,
          identifier.Registry.DataSourceKey,
          out bool keyNotFound,
          out errorMessage);
        // A missing key is not treated as an error, so deletion goes on to the item value and
        // still removes a half-deleted entry.
        if (!keyNotFound && !string.IsNullOrEmpty(errorMessage))
        {
          errorMessage = $"Deleting registry key '{identifier.Registry.DataSourceKey}' failed. {errorMessage} {identifier}";
          return;
        }

        RegistryHandler.DeleteValue(
          identifier.Registry.Hive,
          identifier.Registry.View,
          identifier.Registry.DataSourceItemValue,
          out keyNotFound,
          out bool valueNotFound,
          out errorMessage);
        // When nothing is left to delete, errorMessage is returned as DeleteValue set it.
        if (keyNotFound || valueNotFound)
        {
          // Data source not there to be deleted.
          return;
        }

        // An empty message from DeleteValue means both removals succeeded.
        if (string.IsNullOrEmpty(errorMessage))
        {
          return;
        }

        errorMessage = $"Deleting registry value '{identifier.Registry.DataSourceItemValue}' failed. {errorMessage} {identifier}";
      }
      catch (Exception exception)
      {
        errorMessage = $"{exception.GetType().FullName} on deleting ODBC datasource. {identifier} {exception.Message}";
      }
    }
  }
}
