/*
 * Asserts that a legacy-database population request is present, that its master database
 * descriptor passes the SQL Server check, and that the script path, instance name and database
 * name are not blank.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Validators
{
	public static class PopulateLegacyDatabaseValidation
	{
		public static void Assert(this IPopulateLegacyDatabase request)
		{
			Assertion.NotNull(request, () => request);

			request.MasterDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);

			Assertion.NotNullOrWhiteSpace(request.ScriptFilePathAndName, () => request.ScriptFilePathAndName);
			Assertion.NotNullOrWhiteSpace(request.FullyQualifiedInstanceName, () => request.FullyQualifiedInstanceName);
			Assertion.NotNullOrWhiteSpace(request.Database, () => request.Database);
		}
	}
}
