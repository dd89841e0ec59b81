/*
 * Decides whether a SQL Server backup file can be restored on a target server. It compares
 * compatibility levels derived from two internal version numbers and returns the verdict, with a
 * readable reason, in a SqlServerBackupFileCompatibilityCheck. Non-positive inputs stop the method
 * before any lookup. Otherwise both versions go through the same level provider and version-string
 * resolver, and the comparison only picks which message is built.
 */
using System;
using System.Text;

namespace VelnoLin.Infrastructure.DatabaseManagement.SqlBackupFiles
{
	public abstract class SqlServerBackupFileCompatibility
	{
		/// <summary>
		/// The class is abstract and has no instance members, so it is only used through this
		/// static method. A new check object is created and returned on every path, so the result
		/// is never null.
		/// </summary>
		public static SqlServerBackupFileCompatibilityCheck
			CheckForSqlBackupFileCompatibility(int internalSqlBackupFileVersion,
				int internalTargetSqlServerVersion)
		{
			// Zero or negative versions are rejected before the level lookup, so the returned
			// check keeps both compatibility levels at their default of 0.
			if (internalSqlBackupFileVersion <= 0)
			{
				var invalidInternalBackupVersion =
					new SqlServerBackupFileCompatibilityCheck();
				invalidInternalBackupVersion.IsCompatible = false;
				invalidInternalBackupVersion.ReasonMessage = string
					.Format("Invalid internal SQL Server backup file version: {0}"
						, internalSqlBackupFileVersion);
				return invalidInternalBackupVersion;
			}
			if (internalTargetSqlServerVersion <= 0)
			{
				var invalidTargetServerVersion =
					new SqlServerBackupFileCompatibilityCheck();
				invalidTargetServerVersion.IsCompatible = false;
				invalidTargetServerVersion.ReasonMessage = string
					.Format("Invalid internal target SQL Server version: {0}"
						, internalTargetSqlServerVersion);
				return invalidTargetServerVersion;
			}

			// Both versions map through the same provider, so the comparison below is level
			// against level, not raw version against raw version.
			int compatibilityOfImportedBackupFile =
				SqlServerCompatibilityLevelProvider
					.GetCompatibilityLevel(internalSqlBackupFileVersion);
			int compatibilityOfTargetServer =
				SqlServerCompatibilityLevelProvider
					.GetCompatibilityLevel(internalTargetSqlServerVersion);

			SqlServerBackupFileCompatibilityCheck result;
			// Only a strictly higher backup level fails: levels 5 and 4 are rejected, while 4 and
			// 4, or 4 and 5, are accepted.
			if (compatibilityOfImportedBackupFile > compatibilityOfTargetServer)
			{
				result = new SqlServerBackupFileCompatibilityCheck()
				{
					IsCompatible = false,
					BackupFileCompatibilityLevel = compatibilityOfImportedBackupFile,
					TargetServerCompatibilityLevel = compatibilityOfTargetServer
				};
				// These are readable names for both versions. A null, empty or whitespace result
				// only drops the parenthesised part of the message.
				string backupSqlServerInfo = SqlServerVersionInfoResolver
					.TryGetSqlServerVersionString(internalSqlBackupFileVersion);
				string targetSqlServerVersion = SqlServerVersionInfoResolver
					.TryGetSqlServerVersionString(internalTargetSqlServerVersion);
				// Names the backup's version and level, then the target's, then asks for an
				// upgrade to at least the backup's level, with the backup version string as the
				// hint.
				result.ReasonMessage = new StringBuilder()
					.Append("The backup file with internal version '{0}' "
						.Replace("{0}", internalSqlBackupFileVersion.ToString()))
					.ConditionallyAppend(() => !string.IsNullOrWhiteSpace(backupSqlServerInfo),
						"(" + backupSqlServerInfo + ") ")
					.Append("and compatibility level '{0}' "
						.Replace("{0}", compatibilityOfImportedBackupFile.ToString()))
					.Append(string.Format("cannot be imported to target SQL Server instance with internal version '{0}' "
						, internalTargetSqlServerVersion))
					.ConditionallyAppend(() => !string.IsNullOrWhiteSpace(targetSqlServerVersion),
						"(" + targetSqlServerVersion + ") ")
					.Append("and compatibility level '{0}'. "
						.Replace("{0}", compatibilityOfTargetServer.ToString()))
					.Append("In order to import the specified SQL Server Backup file, ")
					.Append("please update your SQL Server at least to compatibility level '{0}'"
						.Replace("{0}", compatibilityOfImportedBackupFile.ToString()))
					.ConditionallyAppend(() => !string.IsNullOrWhiteSpace(backupSqlServerInfo),
						"(" + backupSqlServerInfo + ")")
					.Append(".")
					.ToString();
				return result;
			}

			result = new SqlServerBackupFileCompatibilityCheck()
			{
				IsCompatible = true,
				BackupFileCompatibilityLevel = compatibilityOfImportedBackupFile,
				TargetServerCompatibilityLevel = compatibilityOfTargetServer
			};
			// Looked up again here, because the earlier lookups exist only inside the rejection
			// branch.
			string backupSqlServerVersion = SqlServerVersionInfoResolver
				.TryGetSqlServerVersionString(internalSqlBackupFileVersion);
			string targetSqlServerVersions = SqlServerVersionInfoResolver
				.TryGetSqlServerVersionString(internalTargetSqlServerVersion);
			// Same wording as the rejection message up to the target level, but without the
			// upgrade request.
			result.ReasonMessage = new StringBuilder()
				.Append("The backup file with internal version '{0}' "
					.Replace("{0}", internalSqlBackupFileVersion.ToString()))
				.ConditionallyAppend(() => !string.IsNullOrWhiteSpace(backupSqlServerVersion),
					"(" + backupSqlServerVersion + ") ")
				.Append(string.Format("and compatibility level '{0}' ", compatibilityOfImportedBackupFile))
				.Append(string.Format("can be imported to target SQL Server instance with internal version '{0}' "
					, internalTargetSqlServerVersion))
				.ConditionallyAppend(() => !string.IsNullOrWhiteSpace(targetSqlServerVersions),
					"(" + targetSqlServerVersions + ") ")
				.Append("and compatibility level '{0}'. "
					.Replace("{0}", compatibilityOfTargetServer.ToString()))
				.ToString();
			return result;
		}
	}
}
