/*
 * Carries an account type, user name and password for a SQL Server account.
 */
namespace VelnoLin.Business.Provisioning.Contracts
{
    public class SqlServerAccountDto
    {
        public SqlServerAccountType SqlServerAccountType { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
