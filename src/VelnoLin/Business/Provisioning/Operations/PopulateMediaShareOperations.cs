/*
 * Fills the public and secure media shares from a server setup source directory, as one fixed
 * sequence of steps on a single MediaSharesOperations instance. That instance is built once with
 * both shares, the impersonation credentials and a shared log folder, and each step passes only
 * its own log file name. The sequence validates the source and tunes share I/O, then moves
 * existing directories (optionally from a drive root, then from the secure to the public share).
 * It then copies the source into both shares and copies the client setup files, configuration
 * folder and station-specific configurations. Cancellation is checked between most steps, so a
 * cancelled run stops at a step boundary with the earlier steps already applied.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Validators;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Business.Provisioning.Operations
{
    public class PopulateMediaShareOperations
    {
        private readonly ILogger _logger;

        public PopulateMediaShareOperations(ILogger logger)
        {
            // A null logger is rejected here, so the steps never receive one.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public void PopulateMediaShare(IPopulateMediaShare command, CancellationToken cancellationToken)
        {
            PopulateMediaShareValidation.Assert(command);

            // The log folder is passed once to the constructor, while each step below supplies
            // only its own log file name.
            string logDir = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Evvovik",
                "Log",
                "VelnoLin.Business.Provisioning.ProvisioningSteps"
            );

            var mediaShareOperations = new MediaSharesOperations(
                _logger,
                command.PublicMediaShare,
                command.SecureMediaShare,
                command.ImpersonationUserCredentials,
                logDir
            );

            // Runs before anything is moved or copied.
            mediaShareOperations.ValidateServerSetupSource(command.ServerSetupSourceDirectory);

            cancellationToken.ThrowIfCancellationRequested();

            mediaShareOperations.SafelyOptimizeSystemNetShareIoPerformance();

            cancellationToken.ThrowIfCancellationRequested();

            // The drive-root move only happens when the command names a drive, and only after
            // asserting that the drive is not the system root.
            if (!string.IsNullOrWhiteSpace(command.PublicMediaShareWasLocatedOnRootOfDrive))
            {
                MediaShareValidation.AssertMediaShareIsNotLocatedDirectlyOnSystemRoot(command.PublicMediaShareWasLocatedOnRootOfDrive);

                mediaShareOperations.MoveDirectoriesFromDriveRootToMediaSharesExcept(
                    command.PublicMediaShareWasLocatedOnRootOfDrive,
                    command.SecureMediaShareMoveBlackList,
                    "MovePDataDrive.log"
                );
            }

            // Runs on every call, after any drive-root move, and uses the same blacklist.
            mediaShareOperations.MoveDirectoriesFromSecureToPublicMediaShareExcept(command.SecureMediaShareMoveBlackList, "MoveToPublicPData.log");

            mediaShareOperations.RenameSiConstTemplateDir();

            cancellationToken.ThrowIfCancellationRequested();

            mediaShareOperations.PopulatePublicMediaShareFromServerSetupSource(
                command.ServerSetupSourceDirectory,
                command.SecureMediaShareMoveBlackList,
                "CopyPdataExcept.log"
            );

            cancellationToken.ThrowIfCancellationRequested();

            // The secure copy drops ConfigurationFolderName from the blacklist, while the public
            // copy above keeps it. For example, a blacklist of {Logs, Configuration} excludes both
            // folders from the public copy but only Logs from the secure copy.
            mediaShareOperations.PopulateSecurePdataFromServerSetupSource(
                command.ServerSetupSourceDirectory,
                command.SecureMediaShareMoveBlackList.Except(new[] { MediaSharesOperations.ConfigurationFolderName }).ToArray(),
                "CopySecurePData.log"
            );

            cancellationToken.ThrowIfCancellationRequested();

            mediaShareOperations.CopyXgNetDeployAboFile(command.ServerSetupSourceDirectory, "CopyXgNetDeployAboFile.log");

            cancellationToken.ThrowIfCancellationRequested();

            mediaShareOperations.CopyClientSetup(
                command.ServerSetupSourceDirectory,
                new[] { "SQLEXPR", "DemoDB", "InstallUpdate", "RabbitMQ" },
                "CopyClientSetup.log"
            );

            cancellationToken.ThrowIfCancellationRequested();

            mediaShareOperations.CreateOrReplaceClientSetupMarker();

            cancellationToken.ThrowIfCancellationRequested();

            mediaShareOperations.CopyXgNetDeployClientUpdateFileToClientSetupFolder(command.ServerSetupSourceDirectory, "CopyXgNetDeployClientUpdateFile.log");

            cancellationToken.ThrowIfCancellationRequested();

            mediaShareOperations.CopyAutoInstallScriptFileToClientSetupFolder(command.ServerSetupSourceDirectory, "CopyAutoInstallScriptFile.log");

            cancellationToken.ThrowIfCancellationRequested();

            // new Layout config replaces the 'GlobalLayoutConfiguration'
            mediaShareOperations.CopyConfigurationFolderToSecurePdata(command.ServerSetupSourceDirectory, "CopyPdataConfiguration.log");

            cancellationToken.ThrowIfCancellationRequested();

            // Runs after the configuration folder has been copied into the secure share, and is
            // given that share's UNC path.
            mediaShareOperations.ReplaceGlobalLayoutConfiguration(
                command.ServerSetupSourceDirectory,
                command.SecureMediaShare.UncPath.FolderFullPath,
                "ReplaceGlobalLayoutConfiguration.log"
            );

            cancellationToken.ThrowIfCancellationRequested();

            // Station-specific files go into the secure share's configuration folder, and this
            // step is skipped when there are no descriptors.
            if (command.StationSpecificConfigFileDeploymentDescriptors.Any())
            {
                mediaShareOperations.DeployStationSpecificConfigurations(
                    Path.Combine(command.SecureMediaShare.UncPath.FolderFullPath, MediaSharesOperations.ConfigurationFolderName),
                    command.StationSpecificConfigFileDeploymentDescriptors,
                    "CopyOrReplaceStationSpecificConfigs.log"
                );
            }
        }
    }
}
