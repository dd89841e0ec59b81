/*
 * Keeps station and path settings for a SQL Server database in the TStationRaw and TConfigRaw
 * tables, running every statement through one shared Database helper. Each public method first
 * asserts that the descriptor targets SQL Server and builds a fresh connection string for each
 * statement. The master station is the TStationRaw row referenced by the TConfigRaw row keyed
 * 'MasterDataPath'. Client stations get only a 'DataPath' row. Config rows find their station id
 * by a subquery on the station name, so inserts add the station before its config rows and deletes
 * remove config rows before the station.
 */
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
	public class SqlServerLegacyDataProvider : VelnoLin.Infrastructure.DatabaseManagement.Contracts.ILegacyDataProvider
	{
		/// <summary>
		/// Created once per provider and reused by every query and update, with each call receiving
		/// its own connection string.
		/// </summary>
		private readonly global::VelnoLin.Infrastructure.DatabaseManagement.Database<global::System.Data.SqlClient.SqlConnection, global::System.Data.SqlClient.SqlCommand> _database;
		public SqlServerLegacyDataProvider()
		{
			_database = new global::VelnoLin.Infrastructure.DatabaseManagement.Database<global::System.Data.SqlClient.SqlConnection, global::System.Data.SqlClient.SqlCommand>();
		}
		public string GetMasterDataPath(global::VelnoLin.Infrastructure.DatabaseManagement.Contracts.DatabaseDescriptor databaseDescriptor)
		{
			databaseDescriptor.Assert(global::VelnoLin.Infrastructure.DatabaseManagement.Contracts.DatabaseSystemName.SqlServer);
			// Reads the setting stored under the 'MasterDataPath' key. Each of the three callbacks
			// handed to RetrieveValue returns null.
			return _database.RetrieveValue<string>(databaseDescriptor.BuildConnectionString(), "SELECT tCfgSSet FROM dbo.TConfigRaw WHERE tCfgSKey=N'MasterDataPath'", delegate
			{
				return null;
			}, delegate
			{
				return null;
			}, (object r) => null);
		}
		public string GetMasterStation(global::VelnoLin.Infrastructure.DatabaseManagement.Contracts.DatabaseDescriptor databaseDescriptor)
		{
			databaseDescriptor.Assert(global::VelnoLin.Infrastructure.DatabaseManagement.Contracts.DatabaseSystemName.SqlServer);
			// Finds the master by joining the 'MasterDataPath' config row to its station id.
			// Callers treat a null or empty result as "no master station".
			return _database.RetrieveValue<string>(databaseDescriptor.BuildConnectionString(), "SELECT station.tStatSName FROM dbo.TStationRaw station JOIN dbo.TConfigRaw cfg ON station.tStatCulIntStatIDPk = cfg.tCfgCulIntStatIDFk WHERE (cfg.tCfgSKey = 'MasterDataPath')", delegate
			{
				return null;
			}, delegate
			{
				return null;
			}, (object r) => null);
		}
		public void UpdateMasterDataPath(global::VelnoLin.Infrastructure.DatabaseManagement.Contracts.DatabaseDescriptor databaseDescriptor, string masterDataPath)
		{
			databaseDescriptor.Assert(global::VelnoLin.Infrastructure.DatabaseManagement.Contracts.DatabaseSystemName.SqlServer);
			// The path is validated before any SQL runs, so a blank value throws without touching
			// the database.
			global::VelnoLin.Infrastructure.Core.Assertions.Assertion.NotNullOrWhiteSpace(masterDataPath, () => masterDataPath);
			// The WHERE clause has no station filter, so every row keyed 'MasterDataPath' or
			// 'DataPath', including each client's, is set to the new path.
			_database.Execute(databaseDescriptor.BuildConnectionString(), "UPDATE dbo.TConfigRaw SET tCfgSSet=@MasterDataPath WHERE tCfgSKey='MasterDataPath' OR tCfgSKey='DataPath'", new global::System.Collections.Generic.List<global::System.Data.SqlClient.SqlParameter>
			{
				new global::System.Data.SqlClient.SqlParameter
				{
					ParameterName = "MasterDataPath", 
					DbType = global::System.Data.DbType.String, 
					Size = 255, 
					Value = masterDataPath
				}
			});
		}
		public void InsertOrUpdateMasterStation(global::VelnoLin.Infrastructure.DatabaseManagement.Contracts.DatabaseDescriptor databaseDescriptor, string stationName, string masterDataPath, string dataPath)
		{
			databaseDescriptor.Assert(global::VelnoLin.Infrastructure.DatabaseManagement.Contracts.DatabaseSystemName.SqlServer);
			// This check runs before the UNC check because StartsWith would throw on a null path.
			if (global::System.String.IsNullOrWhiteSpace(masterDataPath))
			{
				throw new global::System.ArgumentException("masterDataPath");
			}
			// The path must begin with two backslashes, so "\\server\share" passes and "C:\data"
			// fails.
			global::VelnoLin.Infrastructure.Core.Assertions.Assertion.IsTrue(masterDataPath.StartsWith("\\\\", global::System.StringComparison.Ordinal), "The master data path needs to be an UNC path: {0}", new object[] { masterDataPath });
			// An existing master is fully removed, meaning its two config rows and then its
			// station row, before the new name is inserted. Passing the current master's name
			// deletes and re-creates its rows.
			string masterStation = GetMasterStation(databaseDescriptor);
			if (global::System.String.IsNullOrEmpty(masterStation))
			{
				InsertStationIfNotExists(databaseDescriptor, stationName);
			}
			else
			{
				DoDeleteMasterStation(databaseDescriptor, masterStation);
				InsertStationIfNotExists(databaseDescriptor, stationName);
			}
			// These run after the station insert because each looks up the station id by name. An
			// existing row for the same station and key is left unchanged rather than updated.
			// dataPath is only validated inside this call, after the station row already exists.
			InsertStationInConfigRawIfNotExists(databaseDescriptor, stationName, "MasterDataPath", masterDataPath);
			InsertStationInConfigRawIfNotExists(databaseDescriptor, stationName, "DataPath", dataPath);
		}
		public void DeleteMasterStation(global::VelnoLin.Infrastructure.DatabaseManagement.Contracts.DatabaseDescriptor databaseDescriptor)
		{
			databaseDescriptor.Assert(global::VelnoLin.Infrastructure.DatabaseManagement.Contracts.DatabaseSystemName.SqlServer);
			string database;
			// When the named database does not exist, nothing is queried or deleted.
			if (new global::VelnoLin.Infrastructure.DatabaseManagement.SqlServerDatabaseManagement().DoesDatabaseExist(databaseDescriptor, databaseDescriptor.Database, out database))
			{
				string masterStation = GetMasterStation(databaseDescriptor);
				if (!global::System.String.IsNullOrEmpty(masterStation))
				{
					DoDeleteMasterStation(databaseDescriptor, masterStation);
				}
			}
		}
		/// <summary>
		/// Config rows go first, since their delete resolves the station id by name and would match
		/// nothing once the station row is gone.
		/// </summary>
		private void DoDeleteMasterStation(global::VelnoLin.Infrastructure.DatabaseManagement.Contracts.DatabaseDescriptor databaseDescriptor, string masterStation)
		{
			DeleteStationFromConfigRaw(databaseDescriptor, masterStation, "MasterDataPath");
			DeleteStationFromConfigRaw(databaseDescriptor, masterStation, "DataPath");
			DeleteStationFromStationRaw(databaseDescriptor, masterStation);
		}
		public void DeleteClientStation(global::VelnoLin.Infrastructure.DatabaseManagement.Contracts.DatabaseDescriptor databaseDescriptor, string stationName)
		{
			databaseDescriptor.Assert(global::VelnoLin.Infrastructure.DatabaseManagement.Contracts.DatabaseSystemName.SqlServer);
			string database;
			if (new global::VelnoLin.Infrastructure.DatabaseManagement.SqlServerDatabaseManagement().DoesDatabaseExist(databaseDescriptor, databaseDescriptor.Database, out database))
			{
				// The client's 'DataPath' row is always removed. The station row is kept when this
				// name is also the master, because the master's 'MasterDataPath' row still refers
				// to it. If there is no master, Equals(null) is false and the station row is
				// deleted. A null stationName throws at Equals.
				DeleteStationFromConfigRaw(databaseDescriptor, stationName, "DataPath");
				if (!stationName.Equals(GetMasterStation(databaseDescriptor)))
				{
					DeleteStationFromStationRaw(databaseDescriptor, stationName);
				}
			}
		}
		public void InsertOrUpdateClientStation(global::VelnoLin.Infrastructure.DatabaseManagement.Contracts.DatabaseDescriptor databaseDescriptor, string stationName, string dataPath)
		{
			databaseDescriptor.Assert(global::VelnoLin.Infrastructure.DatabaseManagement.Contracts.DatabaseSystemName.SqlServer);
			// The station row is inserted first, or reused if it already exists, so the config
			// insert below can resolve its id.
			InsertStationIfNotExists(databaseDescriptor, stationName);
			InsertStationInConfigRawIfNotExists(databaseDescriptor, stationName, "DataPath", dataPath);
		}
		private void InsertStationInConfigRawIfNotExists(global::VelnoLin.Infrastructure.DatabaseManagement.Contracts.DatabaseDescriptor databaseDescriptor, string stationName, string dataPathKey, string dataPath)
		{
			databaseDescriptor.Assert(global::VelnoLin.Infrastructure.DatabaseManagement.Contracts.DatabaseSystemName.SqlServer);
			global::VelnoLin.Infrastructure.Core.Assertions.Assertion.NotNullOrWhiteSpace(stationName, () => stationName);
			global::VelnoLin.Infrastructure.Core.Assertions.Assertion.NotNullOrWhiteSpace(dataPath, () => dataPath);
			// The IF NOT EXISTS guard allows at most one row per station id and key pair, so
			// calling this twice inserts once. The value 1 for tCfgCulIntDrIDFk is fixed in the
			// statement and is not a parameter.
			_database.Execute(databaseDescriptor.BuildConnectionString(), "IF NOT EXISTS(SELECT 1 FROM dbo.TConfigRaw WHERE tCfgCulIntStatIDFk = (SELECT tStatCulIntStatIDPk FROM dbo.TStationRaw WHERE tStatSName = @StationName) AND tCfgSKey=@DataPathKey) INSERT INTO dbo.TConfigRaw (tCfgCulIntDrIDFk, tCfgCulIntStatIDFk, tCfgSKey, tCfgSSet) VALUES (1, (SELECT tStatCulIntStatIDPk From dbo.TStationRaw WHERE tStatSName = @StationName), @DataPathKey, @DataPath)", new global::System.Collections.Generic.List<global::System.Data.SqlClient.SqlParameter>
			{
				new global::System.Data.SqlClient.SqlParameter
				{
					ParameterName = "StationName", 
					DbType = global::System.Data.DbType.String, 
					Size = 255, 
					Value = stationName
				}, 
				new global::System.Data.SqlClient.SqlParameter
				{
					ParameterName = "DataPath", 
					DbType = global::System.Data.DbType.String, 
					Size = 255, 
					Value = dataPath
				}, 
				new global::System.Data.SqlClient.SqlParameter
				{
					ParameterName = "DataPathKey", 
					DbType = global::System.Data.DbType.String, 
					Size = 255, 
					Value = (object)dataPathKey ?? global::System.DBNull.Value
				}
			});
		}
		private void DeleteStationFromConfigRaw(global::VelnoLin.Infrastructure.DatabaseManagement.Contracts.DatabaseDescriptor databaseDescriptor, string stationName, string dataPathKey)
		{
			// Unlike the other helpers, this one does not assert the descriptor, since its callers
			// have already done so. The sys.tables check turns the delete into a no-op when
			// TConfigRaw is absent. If the station name is not found, the subquery yields NULL and
			// no rows match.
			_database.Execute(databaseDescriptor.BuildConnectionString(), "IF EXISTS (SELECT * FROM sys.tables where name = 'TConfigRaw') DELETE FROM dbo.TConfigRaw WHERE tCfgCulIntStatIDFk = (SELECT tStatCulIntStatIDPk FROM dbo.TStationRaw WHERE tStatSName = @StationName) AND tCfgSKey = @DataPathKey", new global::System.Collections.Generic.List<global::System.Data.SqlClient.SqlParameter>
			{
				new global::System.Data.SqlClient.SqlParameter
				{
					ParameterName = "StationName", 
					DbType = global::System.Data.DbType.String, 
					Size = 255, 
					Value = stationName
				}, 
				new global::System.Data.SqlClient.SqlParameter
				{
					ParameterName = "DataPathKey", 
					DbType = global::System.Data.DbType.String, 
					Size = 255, 
					Value = dataPathKey
				}
			});
		}
		private void InsertStationIfNotExists(global::VelnoLin.Infrastructure.DatabaseManagement.Contracts.DatabaseDescriptor databaseDescriptor, string stationName)
		{
			databaseDescriptor.Assert(global::VelnoLin.Infrastructure.DatabaseManagement.Contracts.DatabaseSystemName.SqlServer);
			global::VelnoLin.Infrastructure.Core.Assertions.Assertion.NotNullOrWhiteSpace(stationName, () => stationName);
			// The station name is the only column supplied. Repeated calls with the same name
			// leave a single row.
			_database.Execute(databaseDescriptor.BuildConnectionString(), "IF NOT EXISTS(SELECT * FROM dbo.TStationRaw WHERE tStatSName = @StationName) INSERT INTO dbo.TStationRaw (tStatSName) VALUES (@StationName)", new global::System.Collections.Generic.List<global::System.Data.SqlClient.SqlParameter>
			{
				new global::System.Data.SqlClient.SqlParameter
				{
					ParameterName = "StationName", 
					DbType = global::System.Data.DbType.String, 
					Size = 255, 
					Value = stationName
				}
			});
		}
		private void DeleteStationFromStationRaw(global::VelnoLin.Infrastructure.DatabaseManagement.Contracts.DatabaseDescriptor databaseDescriptor, string stationName)
		{
			databaseDescriptor.Assert(global::VelnoLin.Infrastructure.DatabaseManagement.Contracts.DatabaseSystemName.SqlServer);
			global::VelnoLin.Infrastructure.Core.Assertions.Assertion.NotNullOrWhiteSpace(stationName, () => stationName);
			// The sys.tables check skips the delete when TStationRaw is absent. Every row with
			// this name is removed.
			_database.Execute(databaseDescriptor.BuildConnectionString(), "IF EXISTS(SELECT * FROM sys.tables where name = 'TStationRaw') DELETE FROM dbo.TStationRaw WHERE tStatSName = @StationName", new global::System.Collections.Generic.List<global::System.Data.SqlClient.SqlParameter>
			{
				new global::System.Data.SqlClient.SqlParameter
				{
					ParameterName = "StationName", 
					DbType = global::System.Data.DbType.String, 
					Size = 255, 
					Value = stationName
				}
			});
		}
	}
}
