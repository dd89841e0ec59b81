/*
 * Carries the outcome of a backup compatibility check: the verdict, the two compatibility levels
 * compared and a message explaining it. Each member is a plain read-write property over a private
 * field. Both levels stay 0 when the check stops on invalid input.
 */
namespace VelnoLin.Infrastructure.DatabaseManagement.SqlBackupFiles
{
	public class SqlServerBackupFileCompatibilityCheck
	{
		private bool _isCompatible;
		private int _backupFileCompatibilityLevel;
		private int _targetServerCompatibilityLevel;
		private string _reasonMessage;

		public bool IsCompatible
		{
			get => _isCompatible;
			set => _isCompatible = value;
		}

		public int BackupFileCompatibilityLevel
		{
			get => _backupFileCompatibilityLevel;
			set => _backupFileCompatibilityLevel = value;
		}

		public int TargetServerCompatibilityLevel
		{
			get => _targetServerCompatibilityLevel;
			set => _targetServerCompatibilityLevel = value;
		}

		public string ReasonMessage
		{
			get => _reasonMessage;
			set => _reasonMessage = value;
		}
	}
}
