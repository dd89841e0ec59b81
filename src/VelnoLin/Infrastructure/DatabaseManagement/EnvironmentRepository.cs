/*
 * Loads and saves an environment record (database version, provisioning status and migration
 * status) through a provisioning configuration repository built from the given database
 * descriptor. Neither method throws: exceptions become a log message in the out parameter, which
 * otherwise stays empty.
 */
using System;

using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Services.ProvisioningService.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
	public class EnvironmentRepository
	{
		private readonly ProvisioningConfigurationRepository _configurationRepository;

		public EnvironmentRepository(DatabaseDescriptor databaseDescriptor)
		{
			this._configurationRepository = new ProvisioningConfigurationRepository(databaseDescriptor);
		}

		/// <summary>
		/// If loading or converting the stored configuration items fails, returns null along with
		/// the error message.
		/// </summary>
		public VelnoLin.Infrastructure.DatabaseManagement.Contracts.EnvironmentItem TryLoad(out string errorMessage)
		{
			VelnoLin.Infrastructure.DatabaseManagement.Contracts.EnvironmentItem environmentItem = null;
			errorMessage = string.Empty;
			try
			{
				environmentItem = VelnoLin.Infrastructure.DatabaseManagement.EnvironmentItemExtensions.ToEnvironmentItem(this._configurationRepository.LoadProvisioningConfigurationItems());
			}
			catch (Exception ex)
			{
				environmentItem = null;
				errorMessage = ex.ToLogMessage("Error on loading environment information.");
			}
			return environmentItem;
		}

		public void Save(VelnoLin.Infrastructure.DatabaseManagement.Contracts.EnvironmentItem environmentItem, out string errorMessage)
		{
			errorMessage = string.Empty;
			try
			{
				// Validation runs before any write, so an item it rejects saves nothing; a failing
				// write skips the writes after it.
				environmentItem.Assert();
				// Version parsing throws on a null or malformed string, for example a single
				// component such as "3".
				this._configurationRepository.SaveCurrentDatabaseVersion(new Version(environmentItem.DatabaseVersion));
				this._configurationRepository.SaveProvisioningStatus((ProvisioningStatus)environmentItem.ProvisioningStatus);
				this._configurationRepository.SaveMigrationStatus((MigrationStatus)environmentItem.MigrationStatus);
			}
			catch (Exception ex)
			{
				errorMessage = ex.ToLogMessage("Error on saving environment information. {0}", new object[]{environmentItem.ToLogMessage()});
			}
		}
	}
}
