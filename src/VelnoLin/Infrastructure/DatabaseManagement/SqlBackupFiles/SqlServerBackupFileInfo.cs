/*
 * Plain result holder filled by the header parser; for a non-TAPE header only the type and hints
 * are set, and the version and name properties stay null.
 */
using System.Collections.Generic;

namespace VelnoLin.Infrastructure.DatabaseManagement.SqlBackupFiles
{
    public class SqlServerBackupFileInfo
    {
        public SqlServerBackupFileType SqlServerBackupFileType { get; set; }
        public int? InternalSqlServerVersion { get; set; }
        public int? SqlServerMajorVersion { get; set; }
        public string SqlServerVersionString { get; set; }
        public string DatabaseName { get; set; }
        public string SqlServerInstanceFullName { get; set; }
        public IEnumerable<string> ParsingHints { get; set; }
    }
}
