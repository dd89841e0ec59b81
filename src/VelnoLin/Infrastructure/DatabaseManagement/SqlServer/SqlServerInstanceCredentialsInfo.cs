/*
 * Holds an entered and a historical seed user name and password; only the entered password is
 * declared nullable.
 */
#nullable enable
namespace VelnoLin.Infrastructure.DatabaseManagement.SqlServer
{
    public class SqlServerInstanceCredentialsInfo
	{
		#region Public Properties

		public string EnteredSeedUserName { get; set; }

		public string? EnteredSeedPassword { get; set; }

		public string HistoricalSeedUserName { get; set; }

		public string HistoricalSeedPassword { get; set; }

		#endregion
	}
}
#nullable disable
