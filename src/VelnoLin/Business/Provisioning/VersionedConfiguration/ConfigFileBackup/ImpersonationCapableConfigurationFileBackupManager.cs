/*
 * Wraps a ConfigurationFileBackupManager so that each file operation runs either directly or under
 * stored user credentials through ImpersonationManager, depending on whether the backup directory
 * or a config file lies off the local host. The public methods forward to the inner manager
 * through DoExecute or DoExecuteAsync, which log the chosen path and run the call through
 * VerboseExecution, optionally inside RunImpersonated. Whether the backup directory is remote is
 * worked out once, on first use, and then shared by every later call. Backups are split into an
 * impersonated batch and a direct batch, run one after the other, and their results are joined
 * into one list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Advanced.Impersonation;
using VelnoLin.Infrastructure.Advanced.ShareManagement;
using VelnoLin.Infrastructure.Core.Credentials;
using VelnoLin.Infrastructure.Core.IO;

namespace VelnoLin.Business.Provisioning.VersionedConfiguration.ConfigFileBackup
{
    public class ImpersonationCapableConfigurationFileBackupManager : IConfigurationFileBackupManager
    {
        private readonly UserCredentials _impersonationUserCredentials;
        private readonly ConfigurationFileBackupManager _innerConfigurationFileBackupManager;
        /// <summary>
        /// True when the backup directory is not on the local host; the path check runs at the
        /// first read of IsBackupTargetImpersonationRequired, not during construction.
        /// </summary>
        private readonly Lazy<bool> _lazyBackupTargetImpersonationRequired;
        private readonly ILogger _logger;
        private readonly VerboseExecution _verboseExecution;

        public ImpersonationCapableConfigurationFileBackupManager(ILogger logger, string backupDirectory, UserCredentials impersonationUserCredentials)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _impersonationUserCredentials = impersonationUserCredentials ?? throw new ArgumentNullException(nameof(impersonationUserCredentials));

            _innerConfigurationFileBackupManager = new ConfigurationFileBackupManager(logger, backupDirectory);
            _verboseExecution = new VerboseExecution(logger);
            _lazyBackupTargetImpersonationRequired = new Lazy<bool>(() => !FolderHandler.IsPathOnLocalHost(backupDirectory));
        }
        
        private bool IsBackupTargetImpersonationRequired { get { return _lazyBackupTargetImpersonationRequired.Value; } }

        public async Task<IEnumerable<ConfigFileBackupResult>> BackupConfigFilesAsync(ICollection<ConfigFileBackupInfo> backupFileInfos, CancellationToken cancellationToken)
        {
            var backupTargetImpersonationRequired = IsBackupTargetImpersonationRequired;

            // The key is true when the file is remote or the backup target is remote. With a local
            // backup directory, a local file lands under false and a remote file under true; with
            // a remote backup directory, every file lands under true.
            var fileBackupsPartitionedByFileLocation = backupFileInfos.ToLookup(backupFileInfo => !(backupFileInfo.ConfigFileIsOnLocalHost) || backupTargetImpersonationRequired/* We impersonate for all file backups if the backup directory is a network share, because some impersonated backup files may be copied over a direct connection to a network share. In that case, direct file backups would fail.*/);
            // Indexing a lookup with a key that has no entries yields an empty sequence, so both
            // arrays exist even when one group is empty.
            var impersonatedBackupFileInfos = fileBackupsPartitionedByFileLocation[true].ToArray();
            var directBackupFileInfos = fileBackupsPartitionedByFileLocation[false].ToArray();

            var backupResults = new List<ConfigFileBackupResult>();
            // The impersonated batch runs and completes before the direct batch starts, so when
            // groups are mixed the results come back grouped rather than in input order. If the
            // first batch throws, the second never runs.
            if (impersonatedBackupFileInfos.Any())
            {
                // ConfigurationFileBackupManager.BackupConfigFilesAsync enumerates backupFileInfos, hence we have to materialize impersonatedBackupFileInfos (after partitioning of enumerable above), since ImpersonationManager.RunImpersonatedAsync(func) will dispose the impersonation context after the returned function/task has completed, which usually means right when exploitation of the backing array of impersonatedBackupFileInfos begins.

                var fileBackupsCallResult = await DoExecuteAsync(() => _innerConfigurationFileBackupManager.BackupConfigFilesAsync(impersonatedBackupFileInfos, cancellationToken), "BackupConfigFilesAsync", isImpersonationRequired: true).ConfigureAwait(false);
                backupResults.AddRange(fileBackupsCallResult);
            }
            if (directBackupFileInfos.Any())
            {
                var fileBackupsCallResult = await DoExecuteAsync(() => _innerConfigurationFileBackupManager.BackupConfigFilesAsync(directBackupFileInfos, cancellationToken), "BackupConfigFilesAsync", isImpersonationRequired: false).ConfigureAwait(false);
                backupResults.AddRange(fileBackupsCallResult);
            }

            return backupResults;
        }

        public bool DoesBackupFileAlreadyExist(ConfigFileBackupInfo backupFileInfo)
        {
            // Impersonates only when the backup directory is remote, because this check depends on
            // the backup location rather than the config file's location.
            return DoExecute(() => _innerConfigurationFileBackupManager.DoesBackupFileAlreadyExist(backupFileInfo), "DoesBackupFileAlreadyExist", IsBackupTargetImpersonationRequired);
        }

        public string GetBackupPathAndFileName(string backupFileName)
        {
            // Forwarded as is, with no logging and no impersonation.
            return _innerConfigurationFileBackupManager.GetBackupPathAndFileName(backupFileName);
        }

        public Task SafelyWriteBackupInfosAsync(ICollection<ConfigFileBackupInfo> successfullyBackedUpFiles, CancellationToken cancellationToken)
        {
            return DoExecuteAsync(() => _innerConfigurationFileBackupManager.SafelyWriteBackupInfosAsync(successfullyBackedUpFiles, cancellationToken), "SafelyWriteBackupInfosAsync", IsBackupTargetImpersonationRequired);
        }

        /// <summary>
        /// Logs which path is taken, then runs func through VerboseExecution, wrapped in
        /// RunImpersonated with the stored credentials when isImpersonationRequired is true.
        /// </summary>
        private T DoExecute<T>(Func<T> func, string actionDescription, bool isImpersonationRequired)
        {
            if (isImpersonationRequired)
            {
                LogImpersonatedCallInfo("func", actionDescription);
                return ImpersonationManager.RunImpersonated(_impersonationUserCredentials, () => _verboseExecution.DoExecute(func, actionDescription));
            }

            LogDirectCallInfo("func", actionDescription);
            return _verboseExecution.DoExecute(func, actionDescription);
        }

        /// <summary>
        /// Same branching as DoExecute, but the task is returned unawaited, so the caller awaits it
        /// after this method has returned.
        /// </summary>
        private Task DoExecuteAsync(Func<Task> func, string actionDescription, bool isImpersonationRequired)
        {
            if (isImpersonationRequired)
            {
                LogImpersonatedCallInfo("func", actionDescription);
                return ImpersonationManager.RunImpersonated(_impersonationUserCredentials, () => _verboseExecution.DoExecuteAsync(func, actionDescription));
            }

            LogDirectCallInfo("func", actionDescription);
            return _verboseExecution.DoExecuteAsync(func, actionDescription);
        }

        /// <summary>
        /// Generic counterpart used by BackupConfigFilesAsync; the result from the inner manager
        /// passes through VerboseExecution unchanged in type.
        /// </summary>
        private Task<T_OUTPUT> DoExecuteAsync<T_OUTPUT>(Func<Task<T_OUTPUT>> func, string actionDescription, bool isImpersonationRequired)
        {
            if (isImpersonationRequired)
            {
                LogImpersonatedCallInfo("func", actionDescription);
                return ImpersonationManager.RunImpersonated(_impersonationUserCredentials, () => _verboseExecution.DoExecuteAsync(func, actionDescription));
            }

            LogDirectCallInfo("func", actionDescription);
            return _verboseExecution.DoExecuteAsync(func, actionDescription);
        }

        /// <summary>
        /// Every caller in this class passes "func" as callType; the credentials object is embedded
        /// in the message through string interpolation.
        /// </summary>
        private void LogImpersonatedCallInfo(string callType, string description)
        {
            _logger.Info($"Calling {callType} '{description}' under impersonated network credentials '{_impersonationUserCredentials}'.");
        }

        private void LogDirectCallInfo(string callType, string funcDescription)
        {
            _logger.Info($"Calling {callType} '{funcDescription}' directly.");
        }
    }
}
