using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using System.Data;
using System.Data.SqlClient;
using System.Linq.Expressions;

namespace VelnoLin.Infrastructure.DatabaseManagement.ProvisioningJob
{
	/// <summary>
	/// Every public method reports failures through the errorMessage out parameter instead of
	/// throwing; an empty string means success.
	/// </summary>
	internal class SqlServerProvisioningJobDataProvider : IProvisioningJobDataProvider
	{
		private readonly Database<SqlConnection, SqlCommand> _database;
		private readonly IQueryHelper<SqlParameter, SqlParameterDescriptor> _queryHelper;

		public SqlServerProvisioningJobDataProvider([NotNull] IQueryHelper<SqlParameter, SqlParameterDescriptor> queryHelper)
		{
			_database = new Database<SqlConnection, SqlCommand>();

			Assertion.NotNull(queryHelper, () => queryHelper);
			_queryHelper = queryHelper;
		}

		/// <summary>
		/// Saves a provisioning job item in the database.
		/// </summary>
		/// <param name="databaseDescriptor">The database descriptor to identify the database in which the item will be saved.</param>
		/// <param name="item">The item.</param>
		/// <param name="errorMessage">The error message if the method fails.</param>
		public void SaveProvisioningJobItem([NotNull] DatabaseDescriptor databaseDescriptor, [NotNull] ProvisioningJobItem item,
			out string errorMessage)
		{
			// Assertion failures on the descriptor or item are caught below and turned into the
			// error message like any database error.
			try
			{
				databaseDescriptor.Assert();
				item.Assert();

				// An error from the lookup means neither insert nor update is attempted, so a
				// failed lookup never becomes a blind insert that could duplicate the Id.
				FindProvisioningJobItem(databaseDescriptor, item.Id, out var itemNotFound, out errorMessage);
				if (!string.IsNullOrEmpty(errorMessage))
				{
					errorMessage = $"Error on saving provisioning job item. Could not determine whether item is already stored. {item.ToLogMessage()} {errorMessage}";
					return;
				}

				var parameterDescriptors = _queryHelper.GetParameterDescriptorsFrom(item);
				string commandText;
				List<SqlParameter> sqlParameters;
				// Insert or update is decided by a separate select before the write, so two
				// concurrent saves of a new Id can both see it as missing.
				if (itemNotFound)
				{
					_queryHelper.BuildInsertJobItemQuery(parameterDescriptors, out commandText,
						out sqlParameters);
				}
				else
				{
					_queryHelper.BuildUpdateJobItemQuery(parameterDescriptors, out commandText,
						out sqlParameters);
				}

				_database.Execute(databaseDescriptor.BuildConnectionString(), commandText, sqlParameters);
			}
			catch (Exception e)
			{
				errorMessage = e.ToLogMessage("Error on saving provisioning job item. {0}", item.ToLogMessage());
			}
		}

		/// <summary>
		/// Deletes a provisioning job item from the database.
		/// </summary>
		/// <param name="databaseDescriptor">The database descriptor to identify the database from which the item will be deleted.</param>
		/// <param name="itemId">The item id.</param>
		/// <param name="errorMessage">The error message if the method fails.</param>
		public void DeleteProvisioningJobItem([NotNull] DatabaseDescriptor databaseDescriptor, Guid itemId, out string errorMessage)
		{
			// Set before the try so the out parameter is assigned on every path, including when an
			// assertion throws.
			errorMessage = string.Empty;
			try
			{
				databaseDescriptor.Assert();
				Assertion.NotNull(itemId, () => itemId);

				// The existence check on sys.tables lets a delete against a database without the
				// ProvisioningJob table succeed silently instead of failing; deleting an Id that
				// has no row also succeeds with an empty message.
				_database.Execute(
					databaseDescriptor.BuildConnectionString(),
					"IF EXISTS (SELECT * FROM sys.tables where name = 'ProvisioningJob') DELETE FROM dbo.ProvisioningJob WHERE Id=@Id",
					new List<SqlParameter> { new SqlParameter { ParameterName = "Id", DbType = DbType.Guid, Value = itemId } });
			}
			catch (Exception e)
			{
				errorMessage = e.ToLogMessage("Error on deleting provisioning job item with id. {0}", itemId);
			}
		}

		/// <summary>
		/// Retrieves a server provisioning job item from the database.
		/// </summary>
		/// <param name="databaseDescriptor">The database descriptor to identify the database from which the item will be retrieved.</param>
		/// <param name="packageId">The package id.</param>
		/// <param name="versionId">The version id.</param>
		/// <param name="jobType">The job type.</param>
		/// <param name="errorMessage">The error message if the method fails.</param>
		/// <returns>The provisioning job item or null.</returns>
		[CanBeNull]
		public ProvisioningJobItem RetrieveServerProvisioningJobItem(DatabaseDescriptor databaseDescriptor, Guid packageId,
			Guid versionId, int jobType, out string errorMessage)
		{
			errorMessage = string.Empty;
			ProvisioningJobItem item;

			try
			{
				var sqlParameters = new List<SqlParameter>
				{
					new SqlParameter { ParameterName = "PackageId", DbType = DbType.Guid, Value = packageId },
					new SqlParameter { ParameterName = "VersionId", DbType = DbType.Guid, Value = versionId },
					new SqlParameter { ParameterName = "JobType", SqlDbType = SqlDbType.Int, Value = jobType },
					new SqlParameter { ParameterName = "TargetType", SqlDbType = SqlDbType.Int, Value = (int)ProvisioningTargetTypes.TargetTypeServer }
				};
				var jobItems = _database.Query(databaseDescriptor.BuildConnectionString(),
					"SELECT * FROM dbo.ProvisioningJob WHERE PackageId=@PackageId AND VersionId=@VersionId AND JobType=@JobType AND TargetType=@TargetType", sqlParameters,
					_queryHelper.GetProvisioningJobItemFrom);

				// Zero rows is not an error and returns null with an empty message; more than one
				// row for the same package, version, job type and server target is reported as an
				// error and also returns null, so callers must check the message to tell the two
				// apart.
				switch (jobItems.Count)
				{
					case 0:
						item = null;
						break;
					case 1:
						item = jobItems[0];
						break;
					default:
						errorMessage = $"Retrieving server provisioning job item failed. Unexpected number of items found: '{jobItems.Count}'. Package id: '{packageId}'. Version id: '{versionId}'. Job type: '{jobType}'. Target type: '{(int)ProvisioningTargetTypes.TargetTypeServer}'.";
						item = null;
						break;
				}
			}
			catch (Exception e)
			{
				// The item is reset to null so a failure never returns a partly assigned result.
				errorMessage = e.ToLogMessage(
					"Error on retrieving server provisioning job item.  Package id: '{0}'. Version id: '{1}'. Job type: '{2}'. Target type: '{3}'.",
					packageId, versionId, jobType, (int)ProvisioningTargetTypes.TargetTypeServer);
				item = null;
			}

			return item;
		}

		/// <summary>
		/// Retrieves all server provisioning job items from the database.
		/// </summary>
		/// <param name="databaseDescriptor">The database descriptor to identify the database from which the items will be retrieved.</param>
		/// <param name="errorMessage">The error message if the method fails.</param>
		/// <returns>All provisioning job items or null.</returns>
		[CanBeNull]
		public IEnumerable<ProvisioningJobItem> RetrieveServerProvisioningJobItems(DatabaseDescriptor databaseDescriptor,
			out string errorMessage)
		{
			return InternalGetProvisioningJobItems(databaseDescriptor, ProvisioningTargetTypes.TargetTypeServer, out errorMessage);
		}

		/// <summary>
		/// Retrieves a client provisioning job item from the database.
		/// </summary>
		/// <param name="databaseDescriptor">The database descriptor to identify the database from which the item will be retrieved.</param>
		/// <param name="packageId">The package id.</param>
		/// <param name="versionId">The version id.</param>
		/// <param name="jobType">The job type.</param>
		/// <param name="targetName">The target name.</param>
		/// <param name="errorMessage">The error message if the method fails.</param>
		/// <returns>The provisioning job item or null.</returns>
		[CanBeNull]
		public ProvisioningJobItem RetrieveClientProvisioningJobItem(DatabaseDescriptor databaseDescriptor, Guid packageId,
			Guid versionId, int jobType, string targetName, out string errorMessage)
		{
			errorMessage = string.Empty;
			ProvisioningJobItem item;

			try
			{
				var sqlParameters = new List<SqlParameter>
				{
					new SqlParameter { ParameterName = "PackageId", DbType = DbType.Guid, Value = packageId },
					new SqlParameter { ParameterName = "VersionId", DbType = DbType.Guid, Value = versionId },
					new SqlParameter { ParameterName = "JobType", SqlDbType = SqlDbType.Int, Value = jobType },
					new SqlParameter { ParameterName = "TargetType", SqlDbType = SqlDbType.Int, Value = (int)ProvisioningTargetTypes.TargetTypeClient },
					new SqlParameter { ParameterName = "Target", SqlDbType = SqlDbType.NVarChar, Value = targetName }
				};
				var jobItems = _database.Query(databaseDescriptor.BuildConnectionString(),
					"SELECT * FROM dbo.ProvisioningJob WHERE PackageId=@PackageId AND VersionId=@VersionId AND JobType=@JobType AND TargetType=@TargetType AND Target=@Target", sqlParameters,
					_queryHelper.GetProvisioningJobItemFrom);

				// Same contract as the server lookup: several matches give an error message and
				// null, none gives null with an empty message.
				if (jobItems.Count > 1)
				{
					errorMessage = $"Retrieving client provisioning job item failed. Unexpected number of items found: '{jobItems.Count}'. Package id: '{packageId}'. Version id: '{versionId}'. Job type: '{jobType}'. Target type: '{(int)ProvisioningTargetTypes.TargetTypeClient}'. Target name: '{targetName}'.";
					return null;
				}

				if (jobItems.Count == 0)
				{
					return null;
				}

				item = jobItems[0];
			}
			catch (Exception e)
			{
				errorMessage = e.ToLogMessage(
					"Error on retrieving client provisioning job item.  Package id: '{0}'. Version id: '{1}'. Job type: '{2}'. Target type: '{3}'. Target name: '{4}'.",
					packageId, versionId, jobType, (int)ProvisioningTargetTypes.TargetTypeClient, targetName);
				item = null;
			}

			return item;
		}

		/// <summary>
		/// Retrieves all client provisioning job items from the database.
		/// </summary>
		/// <param name="databaseDescriptor">The database descriptor to identify the database from which the items will be retrieved.</param>
		/// <param name="errorMessage">The error message if the method fails.</param>
		/// <returns>All provisioning job items or null.</returns>
		[CanBeNull]
		public IEnumerable<ProvisioningJobItem> RetrieveClientProvisioningJobItems(DatabaseDescriptor databaseDescriptor,
			out string errorMessage)
		{
			return InternalGetProvisioningJobItems(databaseDescriptor, ProvisioningTargetTypes.TargetTypeClient, out errorMessage);
		}

		/// <summary>
		/// Shared by the server and client listings; the only filter is the target type, so every
		/// package, version and job type for that target is returned.
		/// </summary>
		private IEnumerable<ProvisioningJobItem> InternalGetProvisioningJobItems(DatabaseDescriptor databaseDescriptor,
			ProvisioningTargetTypes targetType, out string errorMessage)
		{
			errorMessage = string.Empty;
			try
			{
				var sqlParameters = new List<SqlParameter>
				{
					new SqlParameter { ParameterName = "TargetType", SqlDbType = SqlDbType.Int, Value = (int)targetType }
				};
				var jobItems = _database.Query(databaseDescriptor.BuildConnectionString(),
					"SELECT * FROM dbo.ProvisioningJob WHERE TargetType=@TargetType", sqlParameters,
					_queryHelper.GetProvisioningJobItemFrom);
				// An empty result is returned as null rather than an empty list, so callers cannot
				// rely on enumerating the result without a null check; null also comes back on
				// failure, where only the error message differs.
				return jobItems.Count == 0 ? null : jobItems;
			}
			catch (Exception e)
			{
				errorMessage = e.ToLogMessage("Error on retrieving provisioning job items. Target type: '{0}'.", targetType);
				return null;
			}
		}

		/// <summary>
		/// Reports itemNotFound only when the query ran and returned no rows; on an error
		/// itemNotFound stays false, so callers must check errorMessage before trusting it.
		/// </summary>
		private void FindProvisioningJobItem(DatabaseDescriptor databaseDescriptor, Guid itemId, out bool itemNotFound, out string errorMessage)
		{
			errorMessage = string.Empty;
			// Defaults to false so a failed query is never mistaken for a missing item.
			itemNotFound = false;
			try
			{
				databaseDescriptor.Assert();
				Assertion.NotNull(itemId, () => itemId);

				var jobItems = _database.Query(databaseDescriptor.BuildConnectionString(), "SELECT * FROM dbo.ProvisioningJob WHERE Id = @Id", new List<SqlParameter> { new SqlParameter { ParameterName = "Id", DbType = DbType.Guid, Value = itemId } }, _queryHelper.GetProvisioningJobItemFrom);
				if (jobItems.Count == 0)
				{
					itemNotFound = true;
					return;
				}

				// With exactly one row both outputs keep their defaults, meaning the item exists
				// and an update is needed.
				if (jobItems.Count > 1)
				{
					errorMessage = $"Unexpected number '{jobItems.Count}' of provisioning job items '{itemId}' found.";
				}
			}
			catch (Exception e)
			{
				errorMessage = e.ToLogMessage("Error on retrieving the provisioning job item '{0}'.", itemId);
			}
		}
	}
}
