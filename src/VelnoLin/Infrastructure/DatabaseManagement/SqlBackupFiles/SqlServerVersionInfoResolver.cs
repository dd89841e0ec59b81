/*
 * Turns the internal version number read from a backup header into a major release number and a
 * descriptive label, which the parser stores. Both lookups take a nullable value. Each returns
 * null for null input or for a number its table does not cover, so callers need no separate check.
 */
namespace VelnoLin.Infrastructure.DatabaseManagement.SqlBackupFiles
{
    internal static class SqlServerVersionInfoResolver
    {
        /// <summary>
        /// In the first arm "and" binds tighter than "or", so it matches 895 to 897, 902 or 904 and
        /// gives 15. Numbers below 406 give 5 and numbers above 904 give 16. Unlisted values such
        /// as 406 or 700 give null.
        /// </summary>
        internal static int? TryGetMajorVersion(int? internalSqlServerVersion) =>
            internalSqlServerVersion switch
            {
                var version when version is >= 895 and <= 897 or 902 or 904 => 15,
                var version when version is 868 or 869 => 14,
                var version when version is 852 => 13,
                var version when version is 782 => 12,
                var version when version is 684 or 706 => 11,
                var version when version is 655 or 660 or 661 => 10,
                var version when version is 612 or 611 => 9,
                var version when version is 539 => 8,
                var version when version is 515 => 7,
                var version when version is 408 => 6,
                < 406 => 5,
                > 904 => 16,
                _ => null
            };
        
        /// <summary>
        /// Inside the 406 to 904 range only exact numbers get a label, so 898 to 901 and 903 return
        /// null, while 406 has a label here but no major version above.
        /// </summary>
        internal static string TryGetSqlServerVersionString(int? internalVersion) =>
            internalVersion switch
            {
                904  => "SQL Server 2019 CTP 3.2 / RC 1 / RC 1.1 / RTM",
                902  => "SQL Server 2019 CTP 3.0 / 3.1",
                897  => "SQL Server 2019 CTP 2.3 / 2.4 / 2.5",
                896  => "SQL Server 2019 CTP 2.1 / 2.2",
                895  => "SQL Server 2019 CTP 2.0",
                var version when version is 868 or 869  => "SQL Server 2017",
                852  => "SQL Server 2016",
                782  => "SQL Server 2014",
                706  => "SQL Server 2012",
                684  => "SQL Server 2012 CTP1",
                var version when version is 660 or 661  => "SQL Server 2008 R2",
                655  => "SQL Server 2008",
                612  => "SQL Server 2005 SP2+ with VarDecimal enabled",
                611  => "SQL Server 2005",
                539  => "SQL Server 2000",
                515  => "SQL Server 7.0",
                408  => "SQL Server 6.5",
                406  => "SQL Server 6.0",
                < 406 => "SQL Server before 6.0",
                > 904 => "SQL Server 2022 or newer",
                _ => default
            };
    }
}
