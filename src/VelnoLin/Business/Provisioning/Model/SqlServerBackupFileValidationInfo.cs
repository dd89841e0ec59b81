/*
 * Holds the immutable outcome of checking a SQL Server backup file, which can only be created
 * through the valid or invalid factory method.
 */
using VelnoLin.Business.Provisioning.Contracts;

namespace VelnoLin.Business.Provisioning.Model
{
    public class SqlServerBackupFileValidationInfo : ISqlServerBackupFileValidationInfo
    {
        private readonly string _foundDatabaseName;
        private readonly bool _isValid;
        private readonly string _localizedImpediment;

        private SqlServerBackupFileValidationInfo(bool isValid, string localizedImpediment, string foundDatabaseName)
        {
            _isValid = isValid;
            _localizedImpediment = localizedImpediment;
            _foundDatabaseName = foundDatabaseName;
        }

        public bool IsValid
        {
            get { return _isValid; }
        }

        public string LocalizedImpediment
        {
            get { return _localizedImpediment; }
        }

        public string FoundDatabaseName
        {
            get { return _foundDatabaseName; }
        }

        public static SqlServerBackupFileValidationInfo CreateInvalidInstance(string localizedImpediment)
        {
            // An invalid result carries an empty string, not null, as its database name.
            return new SqlServerBackupFileValidationInfo(false, localizedImpediment, string.Empty);
        }

        public static SqlServerBackupFileValidationInfo CreateValidInstance(string foundDatabaseName, string warning)
        {
            // The warning is stored in the LocalizedImpediment slot, so a valid result may still
            // carry text there. Callers must read IsValid before treating that text as a blocking
            // problem.
            return new SqlServerBackupFileValidationInfo(true, warning, foundDatabaseName);
        }
    }
}
