namespace VelnoLin.Infrastructure.Advanced.OdbcManagement
{
    /// <summary>
    /// An ODBC data source for all users of the machine (System DSN) or for the current user (User DSN).
    /// </summary>
    public enum DatasourceType
    {
        System,
        User
    }
}
