/*
 * Picks the provisioning-job data provider for a database from its database system and, for SQL
 * Server, its schema version. Each SQL Server schema version listed for a known release gets a
 * matching query helper, and unlisted versions fall back to the default helper. SQLite gets one
 * provider whatever the version.
 */
namespace VelnoLin.Infrastructure.DatabaseManagement.ProvisioningJob
{
	using System;
	using System.Linq;

	using VelnoLin.Infrastructure.Core.Assertions;
	using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

	internal abstract class ProvisioningJobDataProviderFactory
	{
		public static IProvisioningJobDataProvider Create(DatabaseDescriptor databaseDescriptor, Version dbSchemaVersion)
		{
			// The descriptor is checked before its DatabaseSystem is read.
			Assertion.NotNull(databaseDescriptor, () => databaseDescriptor);

			switch (databaseDescriptor.DatabaseSystem)
			{
				case DatabaseSystemName.SqlServer:
					// Only this release gets the separate SqlServerProvisioningJobDataProvider50
					// class. The later SQL Server cases share one provider class and differ only
					// in the query helper.
					if (dbSchemaVersion == SidexisProductInformation.Sidexis400.DbVersion)
					{
						return new SqlServerProvisioningJobDataProvider50(new SqlServerQueryHelper50());
					}

					if (dbSchemaVersion == SidexisProductInformation.Sidexis410.DbVersion)
					{
						return new SqlServerProvisioningJobDataProvider(new SqlServerQueryHelper51());
					}

					if (dbSchemaVersion == SidexisProductInformation.Sidexis411.DbVersion)
					{
						return new SqlServerProvisioningJobDataProvider(new SqlServerQueryHelper52());
					}

					if (dbSchemaVersion == SidexisProductInformation.Sidexis412.DbVersion)
					{
						return new SqlServerProvisioningJobDataProvider(new SqlServerQueryHelper53());
					}

					// Version's == compares value, so a version equal to any listed release
					// selects this shared helper.
					if (new[]
					{
						SidexisProductInformation.Sidexis413.DbVersion,
						SidexisProductInformation.Sidexis414.DbVersion,
						SidexisProductInformation.Sidexis420.DbVersion
					}.Contains(dbSchemaVersion))
					{
						return new SqlServerProvisioningJobDataProvider(new SqlServerQueryHelper54_56());
					}

					if (new[]
					{
						SidexisProductInformation.Sidexis421.DbVersion,
						SidexisProductInformation.Sidexis430.DbVersion,
						SidexisProductInformation.Sidexis431.DbVersion
					}.Contains(dbSchemaVersion))
					{
						return new SqlServerProvisioningJobDataProvider(new SqlServerQueryHelper57_58());
					}

					// Any unlisted version falls through to the default helper. This includes a
					// null version, since == and Contains both return false for null.
					return new SqlServerProvisioningJobDataProvider(new SqlServerQueryHelper());

				case DatabaseSystemName.SQLite:
					// The schema version is not used for SQLite.
					return new SqlLiteProvisioningJobDataProvider(new SqlLiteQueryHelper());

				default:
					// Any other database system is rejected, and the message carries both the
					// system and the version.
					throw new InvalidOperationException(string.Format("Unexpected database system name: '{0}'. Db version: '{1}'.", databaseDescriptor.DatabaseSystem, dbSchemaVersion));
			}
		}
	}
}
