/*
 * Stores, deletes and reads provisioning job rows in a SQLite table named ProvisioningJob. Its
 * public data methods catch exceptions and report them through an out error string. Saving first
 * looks the item up by Id, then runs either the insert or the update SQL built by the query
 * helper. Reads filter on TargetType, with 0 for server entries and 1 for client entries, and
 * single-item reads treat more than one match as an error. Each call builds a fresh connection
 * string from the descriptor and runs it through the Database instance created in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement.ProvisioningJob
{
	internal class SqlLiteProvisioningJobDataProvider : IProvisioningJobDataProvider
	{
		/// <summary>
		/// Created here rather than passed in, so every query and command of this provider goes
		/// through this one instance.
		/// </summary>
		private readonly Database<SQLiteConnection, SQLiteCommand> _database;
		private readonly IQueryHelper<SQLiteParameter, SQLiteParameterDescriptor> _queryHelper;

		public SqlLiteProvisioningJobDataProvider(IQueryHelper<SQLiteParameter, SQLiteParameterDescriptor> queryHelper)
		{
			_database = new Database<SQLiteConnection, SQLiteCommand>();

			Assertion.NotNull(queryHelper, () => queryHelper);
			_queryHelper = queryHelper;
		}

		/// <summary>
		/// On success errorMessage keeps the empty value that FindProvisioningJobItem assigned,
		/// because neither write branch sets it again.
		/// </summary>
		public void SaveProvisioningJobItem(DatabaseDescriptor databaseDescriptor, ProvisioningJobItem item, out string errorMessage)
		{
			try
			{
				databaseDescriptor.Assert(DatabaseSystemName.SQLite);

				item.Assert();

				// The lookup must come first, because itemNotFound decides between insert and
				// update. When the lookup fails, including when two or more rows share the Id, its
				// detail is replaced by a generic message with the item's log text.
				FindProvisioningJobItem(databaseDescriptor, item.Id, out var itemNotFound, out errorMessage);
				if (!string.IsNullOrEmpty(errorMessage))
				{
					errorMessage = "Error on saving provisioning job item. Could not determine whether item is already stored. " + item.ToLogMessage();
					return;
				}

				// The same descriptors feed both query builders, so insert and update bind
				// identical values taken from the item.
				List<SQLiteParameterDescriptor> parameterDescriptors = _queryHelper.GetParameterDescriptorsFrom(item);

				// The existence check and the write are separate Database calls, each given its
				// own connection string.
				if (itemNotFound)
				{
					_queryHelper.BuildInsertJobItemQuery(parameterDescriptors, out string insertQueryText, out var insertParameters);
					_database.Execute(databaseDescriptor.BuildConnectionString(), insertQueryText, insertParameters);
				}
				else
				{
					_queryHelper.BuildUpdateJobItemQuery(parameterDescriptors, out string updateQueryText, out var updateParameters);
					_database.Execute(databaseDescriptor.BuildConnectionString(), updateQueryText, updateParameters);
				}
			}
			catch (Exception e)
			{
				errorMessage = e.ToLogMessage("Error on saving provisioning job item. {0}", new object[] { item.ToLogMessage() });
			}
		}

		/// <summary>
		/// The Guid is bound with DbType.String, matching how FindProvisioningJobItem binds the
		/// same Id column.
		/// </summary>
		public void DeleteProvisioningJobItem(DatabaseDescriptor databaseDescriptor, Guid itemId, out string errorMessage)
		{
			try
			{
				databaseDescriptor.Assert(DatabaseSystemName.SQLite);

				Assertion.NotNull(itemId, () => itemId);

				_database.Execute(
					databaseDescriptor.BuildConnectionString(),
					"DELETE FROM ProvisioningJob WHERE Id=@Id",
					new List<SQLiteParameter>
					{
						new SQLiteParameter { ParameterName = "Id", DbType = System.Data.DbType.String, Value = itemId }
					});

				// Reached only when Execute does not throw, so an empty message means the command
				// ran.
				errorMessage = string.Empty;
			}
			catch (Exception e)
			{
				errorMessage = e.ToLogMessage("Error on deleting provisioning job item with id. {0}", new object[] { itemId });
			}
		}

		/// <summary>
		/// Server rows are fixed to TargetType 0. The result is null with an empty message when
		/// nothing matches, and null with a message on duplicates or exceptions. Otherwise the
		/// single matching row is returned.
		/// </summary>
		public ProvisioningJobItem RetrieveServerProvisioningJobItem(DatabaseDescriptor databaseDescriptor, Guid packageId, Guid versionId, int jobType, out string errorMessage)
		{
			ProvisioningJobItem item = null;
			errorMessage = string.Empty;

			try
			{
				var parameters = new List<SQLiteParameter>
				{
					new SQLiteParameter { ParameterName = "PackageId", DbType = System.Data.DbType.String, Value = packageId },
					new SQLiteParameter { ParameterName = "VersionId", DbType = System.Data.DbType.String, Value = versionId },
					new SQLiteParameter { ParameterName = "JobType", DbType = System.Data.DbType.Int64, Value = jobType },
					new SQLiteParameter { ParameterName = "TargetType", DbType = System.Data.DbType.Int64, Value = 0 }
				};

				List<ProvisioningJobItem> items = _database.Query(
					databaseDescriptor.BuildConnectionString(),
					"SELECT * FROM ProvisioningJob WHERE PackageId=@PackageId AND VersionId=@VersionId AND JobType=@JobType AND TargetType=@TargetType", parameters,
					_queryHelper.GetProvisioningJobItemFrom);

				if (items.Count == 0)
				{
					return item;
				}

				if (items.Count > 1)
				{
					// The interpolated '{0}' is the literal 0, so the text reads Target type '0'.
					// For example, three matches give Unexpected number of items found: '3'.
					errorMessage = $"Retrieving server provisioning job item failed. Unexpected number of items found: '{items.Count}'. Job type: '{jobType}'. Target type: '{0}'.";
					return null;
				}

				item = items[0];
			}
			catch (Exception e)
			{
				// item is still null here, because an exception prevents the assignment from
				// items[0].
				errorMessage = e.ToLogMessage("Error on retrieving server provisioning job item. Job type: '{0}'. Target type: '{1}'.", new object[] { jobType, 0 });
			}

			return item;
		}

		public IEnumerable<ProvisioningJobItem> RetrieveServerProvisioningJobItems(DatabaseDescriptor databaseDescriptor, out string errorMessage)
		{
			// TargetType 0 selects every server row, whatever its package, version or job type.
			return InternalGetProvisioningJobItems(databaseDescriptor, 0, out errorMessage);
		}

		/// <summary>
		/// Unlike the server lookup, this adds a Target name filter and fixes TargetType to 1.
		/// </summary>
		public ProvisioningJobItem RetrieveClientProvisioningJobItem(DatabaseDescriptor databaseDescriptor, Guid packageId, Guid versionId, int jobType, string targetName, out string errorMessage)
		{
			ProvisioningJobItem item = null;
			errorMessage = string.Empty;

			try
			{
				var parameters = new List<SQLiteParameter>
				{
					new SQLiteParameter { ParameterName = "PackageId", DbType = System.Data.DbType.String, Value = packageId },
					new SQLiteParameter { ParameterName = "VersionId", DbType = System.Data.DbType.String, Value = versionId },
					new SQLiteParameter { ParameterName = "JobType", DbType = System.Data.DbType.Int64, Value = jobType },
					new SQLiteParameter { ParameterName = "TargetType", DbType = System.Data.DbType.Int64, Value = 1 },
					new SQLiteParameter { ParameterName = "Target", DbType = System.Data.DbType.String, Value = targetName }
				};

				List<ProvisioningJobItem> items = _database.Query(
					databaseDescriptor.BuildConnectionString(),
					"SELECT * FROM ProvisioningJob WHERE PackageId=@PackageId AND VersionId=@VersionId AND JobType=@JobType AND TargetType=@TargetType AND Target=@Target", parameters,
					_queryHelper.GetProvisioningJobItemFrom);

				if (items.Count == 0)
				{
					return item;
				}

				if (items.Count > 1)
				{
					errorMessage = $"Retrieving client provisioning job item failed. Unexpected number of items found: '{items.Count}'. Job type: '{jobType}'. Target type: '{1}'.";
					return null;
				}

				item = items[0];
			}
			catch (Exception e)
			{
				errorMessage = e.ToLogMessage("Error on retrieving client provisioning job item. Job type: '{0}'. Target type: '{1}'.", new object[] { jobType, 1 });
			}

			return item;
		}

		public IEnumerable<ProvisioningJobItem> RetrieveClientProvisioningJobItems(DatabaseDescriptor databaseDescriptor, out string errorMessage)
		{
			// TargetType 1 selects every client row, whatever its target.
			return InternalGetProvisioningJobItems(databaseDescriptor, 1, out errorMessage);
		}

		/// <summary>
		/// This helper is shared by the server and client list calls, which differ only in the
		/// targetType they pass.
		/// </summary>
		private IEnumerable<ProvisioningJobItem> InternalGetProvisioningJobItems(
			DatabaseDescriptor databaseDescriptor, int targetType, out string errorMessage)
		{
			errorMessage = string.Empty;

			try
			{
				var parameters = new List<SQLiteParameter> { new SQLiteParameter { ParameterName = "TargetType", DbType = System.Data.DbType.Int64, Value = targetType } };

				List<ProvisioningJobItem> items = _database.Query(
					databaseDescriptor.BuildConnectionString(),
					"SELECT * FROM ProvisioningJob WHERE TargetType=@TargetType", parameters,
					_queryHelper.GetProvisioningJobItemFrom);

				// No rows gives null rather than an empty list, with errorMessage still empty.
				// Callers must therefore null-check the result and use errorMessage to tell an
				// empty table from a failure.
				return items.Count == 0 ? null : items;
			}
			catch (Exception e)
			{
				errorMessage = e.ToLogMessage("Error on retrieving provisioning job items. Target type: '{0}'.", new object[] { targetType });
				return null;
			}
		}

		/// <summary>
		/// itemNotFound starts false and stays false on any error. Callers must check errorMessage
		/// before trusting it, as SaveProvisioningJobItem does.
		/// </summary>
		private void FindProvisioningJobItem(DatabaseDescriptor databaseDescriptor, Guid itemId, out bool itemNotFound, out string errorMessage)
		{
			itemNotFound = false;
			errorMessage = string.Empty;

			try
			{
				databaseDescriptor.Assert(DatabaseSystemName.SQLite);

				Assertion.NotNull(itemId, () => itemId);

				List<ProvisioningJobItem> items = _database.Query(
					databaseDescriptor.BuildConnectionString(),
					"SELECT * FROM ProvisioningJob WHERE Id = @Id",
					new List<SQLiteParameter>
					{
						new SQLiteParameter { ParameterName = "Id", DbType = System.Data.DbType.String, Value = itemId }
					},
					_queryHelper.GetProvisioningJobItemFrom);

				// A duplicate Id is reported as an error and not as found, so the save stops
				// before writing anything.
				if (items.Count > 1)
				{
					errorMessage = $"Unexpected number '{items.Count}' of provisioning job items '{itemId}'.";
					return;
				}

				if (items.Count == 0)
				{
					itemNotFound = true;
				}
			}
			catch (Exception e)
			{
				errorMessage = e.ToLogMessage("Error on finding the provisioning job item '{0}'.", new object[] { itemId });
			}
		}
	}
}
