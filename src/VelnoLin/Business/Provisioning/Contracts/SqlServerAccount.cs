/*
 * Holds a SQL Server login name and password together with the account type.
 */
namespace VelnoLin.Business.Provisioning.Contracts
{
    public class SqlServerAccount
    {
        public SqlServerAccountType SqlServerAccountType{ get; set; }
        public string LoginName { get; set; }
        public string Password { get; set; }
    }
}
