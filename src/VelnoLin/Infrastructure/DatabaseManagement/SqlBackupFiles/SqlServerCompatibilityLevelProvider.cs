/*
 * Maps an internal version number to a database compatibility level between 50 and 160. Arms are
 * tested in order, so the range arm for 895 to 897 comes first. Unlisted numbers between 406 and
 * 904, such as 700, reach the last arm and get 160, the same as numbers above 904.
 */
using System.Diagnostics.CodeAnalysis;

namespace VelnoLin.Infrastructure.DatabaseManagement.SqlBackupFiles
{
    public abstract class SqlServerCompatibilityLevelProvider
    {
        public static int GetCompatibilityLevel(int internalSqlServerVersion) =>
            internalSqlServerVersion switch
            {
                >= 895 and <= 897 or 902 or 904 => 150,
                868 or 869 => 140,
                852 => 130,
                782 => 120,
                684 or 706 => 110,
                655 or 660 or 661 => 100,
                611 or 612 => 90,
                539 => 80,
                515 => 70,
                408 => 65,
                406 => 60,
                < 406 => 50,
                > 904 => 160,
                _ => 160
            };
    }
}
