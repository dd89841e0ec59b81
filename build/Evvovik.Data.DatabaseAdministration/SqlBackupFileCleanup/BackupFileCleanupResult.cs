/*
 * Carries what DeleteExpiredBackups did: one delete outcome per path it tried, plus the paths it
 * kept, which Program logs line by line. Both lists are stored as passed in and exposed through
 * getter-only properties.
 */
using System.Collections.Generic;

namespace Evvovik.Data.DatabaseAdministration.SqlBackupFileCleanup
{
    public class BackupFileCleanupResult
    {
        private readonly IList<BackupFileDeleteResult> _deleteResults;
        private readonly IList<string> _backupsKeeped;

        public BackupFileCleanupResult(IList<BackupFileDeleteResult> deleteResults, IList<string> backupsKeeped)
        {
            _deleteResults = deleteResults;
            _backupsKeeped = backupsKeeped;
        }

        public IList<BackupFileDeleteResult> DeleteResults
        {
            get { return _deleteResults; }
        }

        public IList<string> BackupsKeeped
        {
            get { return _backupsKeeped; }
        }
    }
}
