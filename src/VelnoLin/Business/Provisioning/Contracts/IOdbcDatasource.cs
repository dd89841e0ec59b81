/*
 * Name, description, server and database of an ODBC data source.
 */
namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface IOdbcDatasource
  {
    string Description { get; }
    string ServerUri { get; }
    string Database { get; }
    string Name { get; }
  }
}
