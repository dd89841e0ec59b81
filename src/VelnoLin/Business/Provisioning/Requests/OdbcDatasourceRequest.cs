/*
 * Holds the name, description, server address and database of an ODBC data source as values fixed
 * at construction, exposed through IOdbcDatasource and formatted for logs by the shared helper.
 */
#region using

using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;

#endregion

namespace VelnoLin.Business.Provisioning.Requests
{
	public class OdbcDatasourceRequest : IActionRequest, IOdbcDatasource
	{
		#region construction

		readonly string description;
		readonly string serverUri;
		readonly string database;
		readonly string name;

		/// <summary>
		/// All four parameters are strings in the order name, description, serverUri, database, so
		/// swapped arguments still compile and go unnoticed.
		/// </summary>
		public OdbcDatasourceRequest(string name, string description, string serverUri, string database)
		{
			this.name = name;
			this.description = description;
			this.serverUri = serverUri;
			this.database = database;
		}

		#endregion

		#region attributes

		public string Description => this.description;
		public string ServerUri => this.serverUri;
		public string Database => this.database;
		public string Name => this.name;

		#endregion

		#region debug

		public string ToLogMessageInternal() => LogMessageExtensions.ToLogMessageInternal((IOdbcDatasource)this);

		#endregion
	}
}
