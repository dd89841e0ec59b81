/*
 * Records the outcome of deleting one backup path. A success is created without a message, so
 * ErrorMessage stays null. A failure carries the caught exception's message, which Program
 * includes in its log line.
 */
namespace Evvovik.Data.DatabaseAdministration.SqlBackupFileCleanup
{
    public class BackupFileDeleteResult
    {
        private readonly string _file;
        private readonly bool _deletedSuccessfully;
        private readonly string _errorMessage;

        public BackupFileDeleteResult(string file, bool deletedSuccessfully, string errorMessage = null)
        {
            _file = file;
            _deletedSuccessfully = deletedSuccessfully;
            _errorMessage = errorMessage;
        }

        public string File
        {
            get { return _file; }
        }

        public bool DeletedSuccessfully
        {
            get { return _deletedSuccessfully; }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
        }
    }
}
