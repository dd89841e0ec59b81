/*
 * Declares four enums that name database systems, SQL script engines, database system versions,
 * and local or remote locations.
 */
namespace VelnoLin.Infrastructure.Core.TestEnviroment.TestArtefactModels
{
	public enum DatabaseSystem
	{
		SqlServer,
		SQLite
	}

	public enum SqlScriptEngine
	{
		Sqlcmd,
		Ado,
	}

	public enum DatabaseSystemVersion
	{
		SqlServer10,
		SqlServer1050,
		Version2016,
	}

	public enum Location
	{
		Local,
		Remote,
	}
}
