/*
 * Copies and moves content between a server setup source, a local media-share drive and two media
 * shares, one public and one secure, during provisioning. Every share-side file operation goes
 * through one NetworkShareIoOperations instance built in the constructor, and each copy or move
 * writes its log to a file under one shared output folder. Most public methods wrap any failure in
 * a ProvisioningException with a step-specific message, so callers get one exception type with the
 * original kept as the inner exception. Moves from the drive run in two passes: folders matching
 * the secure patterns go to the secure share, and the rest go to the public share. A separate
 * check reads the LanmanServer Size registry value; when it differs from 3, it stops the service,
 * writes the value and starts the service again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Business.Provisioning.ProvisioningSteps;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Advanced.ShareManagement;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Credentials;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.Core.IO;
using VelnoLin.Infrastructure.Core.Processes;
using VelnoLin.Infrastructure.Core.WindowsRegistry;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.Operations
{
	/// <summary>
	/// Holds no mutable state after construction, so the same instance can serve every step of a
	/// provisioning run that uses these two shares.
	/// </summary>
	internal class MediaSharesOperations
	{
		private readonly string _logFileOutputDirectory;
		private readonly ILogger _logger;
		private readonly NetworkShareIoOperations _netShareIoOperations;
		/// <summary>
		/// Roots under which every share-side source or destination path is built; the move methods
		/// use them without passing them through Path.GetFullPath first.
		/// </summary>
		private readonly string _publicMediaShareFastPath;
		private readonly string _secureMediaShareFastPath;
		/// <summary>
		/// The whole MediaShare objects are kept because the drive move needs each share's
		/// LocalPath.Folders, not just its fast path.
		/// </summary>
		private readonly MediaShare _publicMediaShare;
		private readonly MediaShare _secureMediaShare;

		/// <summary>
		/// Used by both the configuration copy and the layout replacement, so source and
		/// destination agree on the folder name.
		/// </summary>
		public static readonly string ConfigurationFolderName;

		static MediaSharesOperations()
		{
			// The folder name of the active configuration set is actually "Configuration", not "Configurations"!
			ConfigurationFolderName = "Configuration";
		}

		/// <summary>
		/// Works on the shares through their fast paths (local where the share is on this machine); the copies run as
		/// the given user where a share is elsewhere. Robocopy logs go into the given folder.
		/// </summary>
		public MediaSharesOperations(ILogger logger, MediaShare publicMediaShare, MediaShare secureMediaShare,
			UserCredentials impersonationUserCredentials, string logFileOutputDirectory)
		{
			_logger = logger;
			_publicMediaShare = publicMediaShare;
			_secureMediaShare = secureMediaShare;
			_publicMediaShareFastPath = publicMediaShare.FastPath;
			_secureMediaShareFastPath = secureMediaShare.FastPath;
			_logFileOutputDirectory = logFileOutputDirectory;
			// One flag covers both shares: if either UNC path is off the local host, the helper is
			// built with impersonation required. For example, a local public share and a remote
			// secure share give true.
			var isImpersonationRequired = !publicMediaShare.UncPath.IsOnLocalHost || !secureMediaShare.UncPath.IsOnLocalHost;
			_netShareIoOperations = new NetworkShareIoOperations(logger, impersonationUserCredentials, isImpersonationRequired);
		}

		public void ValidateServerSetupSource(string requestServerSetupSourceDirectory)
		{
			// The check goes through the share helper, the same object later copies use, rather
			// than Directory.Exists.
			if (!_netShareIoOperations.DirectoryExists(requestServerSetupSourceDirectory))
			{
				// The current directory goes into the message because a relative source path is
				// resolved against it by Path.GetFullPath in the copy methods.
				throw new MediaShareValidationException($"Source directory does not exist. Current working directory: '{Directory.GetCurrentDirectory()}'.", new ErrorDescriptor(FenterixBusinessProvisioningComponentCode.PopulateMediaShareStep, PopulateMediaShareErrorCode.ServerSetupSourceDoesNotExist));
			}
		}

		public void CopyAutoInstallScriptFileToClientSetupFolder(string serverSetupSourceDirectory, string logFileName)
		{
			try
			{
				// Path.Combine returns logFileName unchanged when it is rooted, so a caller can
				// write the log outside the output folder by passing an absolute name.
				var fullLogFileName = Path.Combine(_logFileOutputDirectory, logFileName);

				// Source directory: \\SERVER\!Setup\{VERSION}\Tools\InstallUpdate\AutoInstallation
				var autoInstallationDirectory = Path.Combine(Path.GetFullPath(serverSetupSourceDirectory), "Tools", "InstallUpdate", "AutoInstallation");

				// Destination directory: \\SERVER\Data\Public\Setup\Sidexis4
				var clientSetupDirectory = Path.Combine(Path.GetFullPath(_publicMediaShareFastPath), "Setup", "Sidexis4");

				// Copies the whole AutoInstallation folder rather than a single file, with no
				// excludes, into the same client setup folder that CopyClientSetup fills.
				_netShareIoOperations.CopyDirectory(autoInstallationDirectory, clientSetupDirectory, null, false, fullLogFileName);
			}
			catch (Exception exception)
			{
				throw new ProvisioningException("Copy AutoInstall.cmd file failed", exception);
			}
		}

		public void CopyClientSetup(string serverSetupSourceDirectory, ICollection<string> excludes, string logFileName)
		{
			try
			{
				var fullLogFileName = Path.Combine(_logFileOutputDirectory, logFileName);

				// Source directory: \\SERVER\!Setup\{VERSION}
				var serverSetupDirectory = Path.GetFullPath(serverSetupSourceDirectory);

				// Destination directory: \\SERVER\Data\Public\Setup\Sidexis4
				var clientSetupDirectory = Path.Combine(Path.GetFullPath(_publicMediaShareFastPath), "Setup", "Sidexis4");

				// The whole setup source tree lands in the client setup folder; only the caller's
				// excludes are left out.
				_netShareIoOperations.CopyDirectory(serverSetupDirectory, clientSetupDirectory, excludes, false, fullLogFileName);
			}
			catch (Exception e)
			{
				throw new ProvisioningException("Copying client setup failed.", e);
			}
		}

		public void CopyConfigurationFolderToSecurePdata(string serverSetupSourceDirectory, string logFileName)
		{
			try
			{
				var fullLogFileName = Path.Combine(_logFileOutputDirectory, logFileName);

				// Source directory: \\SERVER\!Setup\{VERSION}\Sidexis3G\PDATA\Configuration
				var source = Path.Combine(Path.GetFullPath(serverSetupSourceDirectory), "Sidexis3G", "PDATA", ConfigurationFolderName);

				// Destination directory: \\SERVER\PDATASEC\Configuration
				var destiantion = Path.Combine(Path.GetFullPath(_secureMediaShareFastPath), ConfigurationFolderName);

				// This is the only copy in this class that passes true as the fourth argument to
				// CopyDirectory.
				_netShareIoOperations.CopyDirectory(source, destiantion, null, true, fullLogFileName);
			}
			catch (Exception e)
			{
				throw new ProvisioningException("Copying configuration to secure PDATA failed.", e);
			}
		}

		public void CopyXgNetDeployAboFile(string serverSetupSourceDirectory, string logFileName)
		{
			try
			{
				var fullLogFileName = Path.Combine(_logFileOutputDirectory, logFileName);

				// Source directory: \\SERVER\!Setup\{VERSION}\Tools\InstallUpdate\Abo
				var aboDirectory = Path.Combine(Path.GetFullPath(serverSetupSourceDirectory), "Tools", "InstallUpdate", "Abo");

				// Destination directory: \\SERVER\Data\Public\Setup\Abo
				var destiantion = Path.Combine(Path.GetFullPath(_publicMediaShareFastPath), "Setup", "Abo");

				_netShareIoOperations.CopyDirectory(aboDirectory, destiantion, null, false, fullLogFileName);
			}
			catch (Exception exception)
			{
				throw new ProvisioningException("Copy abo file failed.", exception);
			}
		}

		public void CopyXgNetDeployClientUpdateFileToClientSetupFolder(string serverSetupSourceDirectory, string logFileName)
		{
			try
			{
				var fullLogFileName = Path.Combine(_logFileOutputDirectory, logFileName);

				// Source directory: \\SERVER\!Setup\{VERSION}\Tools\InstallUpdate\ClientUpdate
				var clientUpdateDirectory = Path.Combine(Path.GetFullPath(serverSetupSourceDirectory), "Tools", "InstallUpdate", "ClientUpdate");

				// Destination directory: \\SERVER\Data\Public\Setup\Sidexis4\Sidexis3G
				var destiantion = Path.Combine(Path.GetFullPath(_publicMediaShareFastPath), "Setup", "Sidexis4", "Sidexis3G");

				// The destination sits one level below the client setup folder, so it ends up
				// inside the tree copied by CopyClientSetup.
				_netShareIoOperations.CopyDirectory(clientUpdateDirectory, destiantion, null, false, fullLogFileName);
			}
			catch (Exception exception)
			{
				throw new ProvisioningException("Copy ClientUpdate.txt file failed.", exception);
			}
		}

		/// <summary>
		/// Has no try block, so failures from CreateFile reach the caller unwrapped rather than as
		/// a ProvisioningException.
		/// </summary>
		public void CreateOrReplaceClientSetupMarker()
		{
			var fileName = Path.Combine(_publicMediaShareFastPath, "Setup", "Sidexis4", "CLIENTSETUP.MARKER");
			_netShareIoOperations.CreateFile(fileName);
		}


		/// <summary>
		/// The configuration root is taken as given and is not resolved with Path.GetFullPath,
		/// unlike the setup source in the other methods.
		/// </summary>
		public void DeployStationSpecificConfigurations(string configurationDirectoryRoot, ICollection<StationSpecificConfigurationDeploymentDescriptor> stationSpecificConfigFileDeploymentDescriptors, string logFileName)
		{
			try
			{
				var fullLogFileName = Path.Combine(_logFileOutputDirectory, logFileName);

				// Source directory) \\SERVER\!Setup\{VERSION}\Sidexis3G\PDATA\Configuration\Global
				var globalConfigurationDirectoryRoot = Path.Combine(configurationDirectoryRoot, "Global");

				// Source directory: \\SERVER\!Setup\{VERSION}\Sidexis3G\PDATA\Configuration\StationSpecific\{STATION-ID}
				var stationConfigurationDirectoryRoot = Path.Combine(configurationDirectoryRoot, "StationSpecific");

				// Groups file names by action, so descriptors that share an action become one
				// call. For example, (CopyOrReplace, "a.xml") and (CopyOrReplace, "b.xml") give
				// one group holding both names.
				var stationConfigLookup = stationSpecificConfigFileDeploymentDescriptors.ToLookup(
					kvp => kvp.ConfigurationDeploymentAction,
					kvp => kvp.ConfigurationFileName);

				foreach (var entry in stationConfigLookup)
				{
					// ToList materializes the group because the target method takes an
					// ICollection.
					DeployStationSpecificConfiguration(entry.Key, entry.ToList(), globalConfigurationDirectoryRoot, stationConfigurationDirectoryRoot, fullLogFileName);
				}
			}
			catch (Exception e)
			{
				throw new ProvisioningException("Deploy station specific configurations failed.", e);
			}
		}

		/// <summary>
		/// Read, write and service failures still throw ProvisioningStepException from the check;
		/// only its returned message is logged, at info level. A null message, returned when the
		/// value is already 3, logs nothing.
		/// </summary>
		public void SafelyOptimizeSystemNetShareIoPerformance()
		{
			string errorMessage = CheckLanmanServerSizeParameter();
			if (!string.IsNullOrEmpty(errorMessage))
			{
				_logger.Info(errorMessage);
			}
		}


		public void MoveDirectoriesFromDriveRootToMediaSharesExcept(string sourceMediaShareDrive, IReadOnlyCollection<string> secureShareDirectoryPatterns, string logFileName)
		{
			try
			{
				// Checked with Directory.Exists under the current identity, not through the share
				// helper, because the drive is local to this machine.
				if (!Directory.Exists(sourceMediaShareDrive))
				{
					throw new ProvisioningException($"The media share drive '{sourceMediaShareDrive}' does not exist.");
				}

				sourceMediaShareDrive = FolderHandler.NormalizeFolderName(sourceMediaShareDrive);

				var fullLogFileName = Path.Combine(_logFileOutputDirectory, logFileName);

				// The first folder of each share's local path is that share's top-level folder on
				// the drive. Excluding both keeps the moves from carrying a share folder into a
				// share.
				var topLevelMediaShareFolderName = _publicMediaShare.LocalPath.Folders.FirstOrDefault();
				var topLevelSecureMediaShareFolderName = _secureMediaShare.LocalPath.Folders.FirstOrDefault();
				// Both names must be non-blank, and the message lists which of the two was empty.
				if (string.IsNullOrWhiteSpace(topLevelSecureMediaShareFolderName) || string.IsNullOrWhiteSpace(topLevelMediaShareFolderName))
				{
					throw new InvalidMediaShareException(
						new StringBuilder("Local media shares require at least one sub folder")
							.ConditionallyAppendLine(() => string.IsNullOrWhiteSpace(topLevelMediaShareFolderName), "Top level Media Share folder was empty.")
							.ConditionallyAppendLine(() => string.IsNullOrWhiteSpace(topLevelSecureMediaShareFolderName), "Top level Secure Media Share folder was empty.")
							.ToString());
				}

				var additionalExcludeDirectoryPatterns = new[] { topLevelMediaShareFolderName, topLevelSecureMediaShareFolderName };

				// First pass: for each secure pattern, the matching top-level directories move to
				// the secure share, except the two share folders.
				MoveDirectoriesAndFilesExcept(sourceMediaShareDrive, _secureMediaShareFastPath, secureShareDirectoryPatterns, additionalExcludeDirectoryPatterns, fullLogFileName);

				// Only folders carrying both Hidden and System count, because HasFlag with a
				// combined mask needs every bit set.
				var systemAndHiddenFolderPatterns = GetSystemAndHiddenFolderPatterns(sourceMediaShareDrive);
				// The second pass excludes what the first pass already moved, the two share
				// folders and the protected folders; Union also drops duplicate names.
				var mergedDirectoryPatterns = secureShareDirectoryPatterns.Union(additionalExcludeDirectoryPatterns).Union(systemAndHiddenFolderPatterns).ToArray();

				// Files at the drive root with both Hidden and System set are excluded by full
				// name and stay where they are.
				var systemFileFullNames = GetSystemAndHiddenFullFileNames(sourceMediaShareDrive);

				// Second pass: everything else at the drive root goes to the public share.
				DoMoveDirectoriesAndFilesExcept(sourceMediaShareDrive, _publicMediaShareFastPath, mergedDirectoryPatterns, systemFileFullNames.ToArray(), fullLogFileName);
			}
			catch (Exception e)
			{
				throw new ProvisioningException("Cannot move directories from media share drive.", e);
			}
		}

		public void MoveDirectoriesFromSecureToPublicMediaShareExcept(IReadOnlyCollection<string> excludeDirectoryPatterns, string logFileName)
		{
			try
			{
				// The marker is created in the secure share before the move and then passed as the
				// only excepted file, so it stays behind while other content leaves.
				var fileName = Path.Combine(_secureMediaShareFastPath, "PDATASEC.MARKER");
				_netShareIoOperations.CreateFile(fileName);


				var fullLogFileName = Path.Combine(_logFileOutputDirectory, logFileName);

				// Source and target are the two stored fast paths, so this moves content out of
				// the secure share into the public share.
				DoMoveDirectoriesAndFilesExcept(_secureMediaShareFastPath, _publicMediaShareFastPath, excludeDirectoryPatterns, fileName.AsArray(), fullLogFileName);
			}
			catch (Exception e)
			{
				throw new ProvisioningException("Cannot move directories from secure pdata to public pdata.", e);
			}
		}

		/// <summary>
		/// Runs one top-level move for each pattern. A directory that matches a pattern but also
		/// matches an exclude pattern stays in place.
		/// </summary>
		private void MoveDirectoriesAndFilesExcept(string sourceLocation, string targetLocation, IEnumerable<string> directoryPatterns, IReadOnlyCollection<string> excludeDirectoryPatterns, string logFileFullName)
		{
			foreach (var pattern in directoryPatterns)
			{
				MoveTopLevelDirectories(sourceLocation, targetLocation, pattern, excludeDirectoryPatterns, logFileFullName);
			}
		}


		/// <summary>
		/// Two steps: the helper moves everything except the excluded directories and the named
		/// files, then each remaining top-level directory that is not excluded is moved on its own
		/// with nothing excepted inside it.
		/// </summary>
		private void DoMoveDirectoriesAndFilesExcept(string sourceLocation, string targetLocation, IReadOnlyCollection<string> excludeDirectoryPatterns, IEnumerable<string> exceptFullFileNames, string logFileFullName)
		{
			_netShareIoOperations.MoveAllDirectoriesAndFilesExcept(sourceLocation, targetLocation, excludeDirectoryPatterns, exceptFullFileNames, logFileFullName);
			MoveTopLevelDirectories(sourceLocation, targetLocation, "*", excludeDirectoryPatterns, logFileFullName);
		}

		public void RenameSiConstTemplateDir()
		{
			// A missing template folder is not an error; the method logs it and returns.
			var fullSiConstTemplateDirectoryName = Path.Combine(Path.GetFullPath(_publicMediaShareFastPath), "TEST", "Templates");
			if (!_netShareIoOperations.DirectoryExists(fullSiConstTemplateDirectoryName))
			{
				_logger.Info($"Could not find siconst template directory '" + fullSiConstTemplateDirectoryName + "'. Archiving not required.");
				return;
			}

			// The suffix uses local time with a two-digit year and second resolution, in the form
			// yy-MM-dd_HH-mm-ss.
			var newFullSiConstTemplateDirectoryName = Path.Combine(Path.GetFullPath(_publicMediaShareFastPath),
				"TEST", $"Templates_until_{DateTime.Now.ToString("yy-MM-dd_HH-mm-ss")}");
			try
			{
				_netShareIoOperations.MoveDirectory(fullSiConstTemplateDirectoryName, newFullSiConstTemplateDirectoryName);
			}
			catch (Exception exception)
			{
				// Raises ProvisioningStepException with an error descriptor rather than the
				// ProvisioningException used by the copy methods.
				throw new ProvisioningStepException(exception.ToLogMessage("Error on renaming existing siconst template directory '{0}' to '{1}' for archiving.", fullSiConstTemplateDirectoryName, newFullSiConstTemplateDirectoryName), new ErrorDescriptor(FenterixBusinessProvisioningComponentCode.PopulateMediaShareStep, PopulateMediaShareErrorCode.RenameSiconstDirectory));
			}

			_logger.Info($"Existing siconst template directory '" + fullSiConstTemplateDirectoryName + "' renamed to '" + newFullSiConstTemplateDirectoryName + "' for archiving.");
		}

		/// <summary>
		/// The destination comes from the securePdataDirectory argument, not from the stored secure
		/// fast path.
		/// </summary>
		public void ReplaceGlobalLayoutConfiguration(string serverSetupSourceDirectory, string securePdataDirectory, string logFileName)
		{
			try
			{
				var fullLogFileName = Path.Combine(_logFileOutputDirectory, logFileName);

				// Source directory) \\SERVER\!Setup\{VERSION}\Sidexis3G\PDATA\Configuration\Global
				var globalConfigurationDirectoryRoot = Path.Combine(new[] { Path.GetFullPath(serverSetupSourceDirectory), "Sidexis3G", "PDATA", ConfigurationFolderName, "Global" });

				// Destination directory: \\SERVER\PDATASEC\Configuration\Global
				var globalSecureConfigurationDirectoryRoot = Path.Combine(Path.GetFullPath(securePdataDirectory), ConfigurationFolderName, "Global");

				// Only LayoutConfiguration.xml is copied or replaced; other files in the global
				// folder are left alone.
				_netShareIoOperations.CopyOrReplaceFiles(globalConfigurationDirectoryRoot, globalSecureConfigurationDirectoryRoot, new[] { "LayoutConfiguration.xml" }, fullLogFileName);
			}
			catch (Exception e)
			{
				throw new ProvisioningException("Replace global layout configuration failed.", e);
			}
		}

		public void PopulatePublicMediaShareFromServerSetupSource(string serverSetupSourceDirectory, ICollection<string> exceptFolders, string logFileName)
		{
			try
			{
				var fullLogFileName = Path.Combine(_logFileOutputDirectory, logFileName);

				// Server setup source to copy from: \\SERVER\!Setup\{VERSION}\Sidexis3G\PDATA
				var pdataDirectory = Path.Combine(Path.GetFullPath(serverSetupSourceDirectory), "Sidexis3G", "PDATA");
				// Public PDATA where data should be copied to: \\SERVER\PDATA
				var publicShareDirectory = Path.GetFullPath(_publicMediaShareFastPath);

				// The whole PDATA tree is copied into the public share root, apart from
				// exceptFolders.
				_netShareIoOperations.CopyDirectory(pdataDirectory, publicShareDirectory, exceptFolders, false, fullLogFileName);
			}
			catch (Exception e)
			{
				throw new ProvisioningException("Copying public PDATA failed.", e);
			}
		}

		public void PopulateSecurePdataFromServerSetupSource(string serverSetupSourceDirectory, IEnumerable<string> folders, string logFileName)
		{
			try
			{
				var fullLogFileName = Path.Combine(_logFileOutputDirectory, logFileName);

				// Each folder is copied on its own; folders missing from the source are skipped
				// without a message, and an empty list copies nothing.
				foreach (var folder in folders)
				{
					// Server setup source to copy from: \\SERVER\!Setup\{VERSION}\Sidexis3G\PDATA\{FOLDER}
					var pdataDirectory = Path.Combine(Path.GetFullPath(serverSetupSourceDirectory), "Sidexis3G", "PDATA", folder);
					// Secure PDATA where data should be copied to: \\SERVER\PDATASEC\{FOLDER}
					var secureShareDirectory = Path.Combine(Path.GetFullPath(_secureMediaShareFastPath), folder);

					if (_netShareIoOperations.DirectoryExists(pdataDirectory))
					{
						// An empty exclude array means the whole folder is copied.
						_netShareIoOperations.CopyDirectory(pdataDirectory, secureShareDirectory, new string[] { }, false, fullLogFileName);
					}
				}
			}
			catch (Exception e)
			{
				throw new ProvisioningException("Copying secure PDATA failed.", e);
			}
		}



		/// <summary>
		/// Evaluated lazily; the directory is read when ToArray runs in the drive move, after the
		/// first pass has already moved the secure folders.
		/// </summary>
		private IEnumerable<string> GetSystemAndHiddenFullFileNames(string sourcePath)
		{
			return Directory.EnumerateFiles(sourcePath, "*", SearchOption.TopDirectoryOnly)
				.Where(fileName => new FileInfo(fileName).Attributes.HasFlag(FileAttributes.Hidden | FileAttributes.System));
		}

		/// <summary>
		/// Returns bare folder names, not full paths, because the exclude matcher compares them
		/// against names from Path.GetFileName.
		/// </summary>
		private IEnumerable<string> GetSystemAndHiddenFolderPatterns(string sourcePath)
		{
			return Directory.EnumerateDirectories(sourcePath, "*", SearchOption.TopDirectoryOnly)
				.Where(directory => new DirectoryInfo(directory).Attributes.HasFlag(FileAttributes.Hidden | FileAttributes.System))
				.Select(Path.GetFileName);
		}

		private void DeployStationSpecificConfiguration(StationSpecificConfigurationDeploymentAction key, ICollection<string> configurationFiles, string globalConfigurationDirectoryRoot, string stationConfigurationDirectoryRoot, string logFileFullName)
		{
			// CopyOrReplace is the only action handled; any other value throws
			// ArgumentOutOfRangeException, which DeployStationSpecificConfigurations wraps.
			switch (key)
			{
				case StationSpecificConfigurationDeploymentAction.CopyOrReplace:
					CopyOrReplaceStationSpecificConfigurations(globalConfigurationDirectoryRoot, stationConfigurationDirectoryRoot, configurationFiles, logFileFullName);
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(key), key, null);
			}
		}

		private void CopyOrReplaceStationSpecificConfigurations(string globalConfigurationDirectoryRoot, string stationConfigurationDirectoryRoot, ICollection<string> configurationFiles, string logFileFullName)
		{
			// Every top-level directory under StationSpecific counts as one station and gets the
			// listed global files. When there are no station folders, nothing is copied.
			var stationDirectories = _netShareIoOperations.GetDirectories(stationConfigurationDirectoryRoot, "*.*", SearchOption.TopDirectoryOnly).ToArray();
			if (!stationDirectories.Any())
			{
				return;
			}

			foreach (var stationDirectory in stationDirectories)
			{
				_netShareIoOperations.CopyOrReplaceFiles(globalConfigurationDirectoryRoot, stationDirectory, configurationFiles, logFileFullName);
			}
		}

		private void MoveTopLevelDirectories(string sourceLocation, string targetLocation, string searchPattern, IEnumerable<string> excludeDirectoryPatterns, string logFileFullName)
		{
			// The matcher is built once per call and tested against directory names, so exclude
			// patterns are written as names, not paths.
			var wildcardMatcher = new WildcardPatternsMatcher(excludeDirectoryPatterns);
			foreach (var subDirectory in _netShareIoOperations.GetDirectories(sourceLocation, searchPattern, SearchOption.TopDirectoryOnly)
				.Select(Path.GetFileName)
				.Where(directory => !wildcardMatcher.Matches(directory)))
			{
				var sourcePath = Path.Combine(sourceLocation, subDirectory);
				var targetPath = Path.Combine(targetLocation, subDirectory);
				// Null excludes mean each selected directory is moved in full.
				_netShareIoOperations.MoveAllDirectoriesAndFilesExcept(sourcePath, targetPath, null, null, logFileFullName);
			}
		}

		private static string CheckLanmanServerSizeParameter()
		{
			// The read reports failure in three ways: an error message, a missing parent key and a
			// missing value.
			var currentLanmanServerSizeValue = RegistryHandler.ReadIntValue(RegistryHive.LocalMachine, RegistryView.Default, "SYSTEM\\CurrentControlSet\\services\\LanmanServer\\Parameters\\Size", out var parentKeyNotFound, out var valueNotFound, out var registryErrorMessage);
			// A read error or a missing key stops provisioning, while a missing value only leads
			// to a skip message.
			if (!string.IsNullOrEmpty(registryErrorMessage) || parentKeyNotFound)
			{
				throw new ProvisioningStepException($"Error on reading Lanman Server size parameter '{"SYSTEM\\CurrentControlSet\\services\\LanmanServer\\Parameters\\Size"}' from registry. Parent key not found: '{parentKeyNotFound}'. Value not found: '{valueNotFound}'. {registryErrorMessage}", new ErrorDescriptor(FenterixBusinessProvisioningComponentCode.PopulateMediaShareStep, PopulateMediaShareErrorCode.ReadLanmanServerSizeParameterError));
			}

			if (valueNotFound || !currentLanmanServerSizeValue.HasValue)
			{
				return "Value of size key was not found! Skipping lanman server modification!";
			}

			const int DesiredLanManServerSizeValue = 3;
			string optimizationMessage = null;
			// When the value already equals 3, the else branch returns null, so the service is not
			// touched and nothing is logged.
			if (currentLanmanServerSizeValue != DesiredLanManServerSizeValue)
			{
				optimizationMessage = $"Value of '{"SYSTEM\\CurrentControlSet\\services\\LanmanServer\\Parameters\\Size"}' is '{currentLanmanServerSizeValue}'. Will be set to '{DesiredLanManServerSizeValue}'.";

				// Safely and temporarily disable Lanman Server service and dependencies.
				ProcessHandler.StartProcessAndWait("net.exe", "stop lanmanserver /Y", null, ProcessHandler.Options.CreateNoWindow | ProcessHandler.Options.UseShellExecute, out var stopLanmanServerErrorMessage);
				// Success is judged only by an empty error message from the process helper.
				if (!string.IsNullOrWhiteSpace(stopLanmanServerErrorMessage))
				{
					throw new ProvisioningStepException("Stopping Lanman Server service and dependencies failed. " + stopLanmanServerErrorMessage, new ErrorDescriptor(FenterixBusinessProvisioningComponentCode.PopulateMediaShareStep, PopulateMediaShareErrorCode.CouldNotStartOrStopLanmanServerService));
				}
			}
			else
			{
				return optimizationMessage;
			}

			// Set value to 3
			RegistryHandler.WriteValue(RegistryHive.LocalMachine, RegistryView.Default, "SYSTEM\\CurrentControlSet\\services\\LanmanServer\\Parameters\\Size", DesiredLanManServerSizeValue, out var writeErrorOccured, out var writeErrorMessage);
			// If the write fails, the exception is thrown before the start command runs, so the
			// service stays stopped.
			if (!string.IsNullOrWhiteSpace(writeErrorMessage))
			{
				throw new ProvisioningStepException("Error on writing Lanman Server size parameter '" + "SYSTEM\\CurrentControlSet\\services\\LanmanServer\\Parameters\\Size" + "' in registry. " + writeErrorMessage, new ErrorDescriptor(FenterixBusinessProvisioningComponentCode.PopulateMediaShareStep, PopulateMediaShareErrorCode.WriteLanmanServerSizeParameterError));
			}

			// Start Lanman server
			ProcessHandler.StartProcessAndWait("net.exe", "start lanmanserver", null, ProcessHandler.Options.CreateNoWindow | ProcessHandler.Options.UseShellExecute, out var startLanmanServerErrorMessage);
			// Start runs only after a successful write, so the service picks up the new value when
			// it starts.
			if (!string.IsNullOrWhiteSpace(startLanmanServerErrorMessage))
			{
				throw new ProvisioningStepException("Starting Lanman Server service failed. " + startLanmanServerErrorMessage, new ErrorDescriptor(FenterixBusinessProvisioningComponentCode.PopulateMediaShareStep, PopulateMediaShareErrorCode.CouldNotStartOrStopLanmanServerService));
			}

			// Returns the change message, which the caller logs at info level.
			return optimizationMessage;
		}
	}
}
