/*
 * Brings a local package folder in line with the package list a package service reports, matching
 * packages by name. Server and local lists are compared, and then the code re-downloads packages
 * that have a newer server version, deletes local packages the server no longer lists, and
 * downloads server packages not present locally. Each download fetches a zip archive in memory,
 * replaces the package's folder and extracts the entries into it. Entries that would land outside
 * that folder are skipped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.IO;

namespace VelnoLin.Common.PackageDeployment
{
    internal class ClientPackageManager : IClientPackageManager
    {
        #region Private Members

        private ILogger _logger;
        private IPackageHelper _packageHelper;
        private IPackageService _packageService;

        #endregion

        /// <summary>
        /// The logger is obtained for the runtime type, so log entries carry this class's name.
        /// </summary>
        public ClientPackageManager(IPackageService packageService,
            IPackageHelper packageHelper,
            ILoggerService loggerService)
        {
            _packageService = packageService;
            _logger = loggerService.GetLogger(GetType());
            _packageHelper = packageHelper;
        }

        /// <summary>
        /// Example: local A v1 and B v2 against server A v2 and C v1 gives A as updated, B as
        /// deleted and C as new. Updates run first, then deletions, then new downloads.
        /// </summary>
        public void CheckServerForPackageUpdates()
        {
            _logger.Info("Starting CheckServerForPackageUpdates ClientPackageManager. Checking for updates...");

            // 1. Collect information about all packages from the server.
            List<PackageInfoInternal> serverPackages = _packageService.GetAll().ToList();

            // 2. Bootstrapping: Determine where the deployed files live and what we have already.
            string deploymentPath = GetDeploymentPath();
            // Creating the folder lets Probe scan an empty location on first run, so every server
            // package then counts as new.
            if (!Directory.Exists(deploymentPath))
            {
                Directory.CreateDirectory(deploymentPath);
            }
            // The join below matches by PackageName with SingleOrDefault, so a name listed twice
            // by the server throws before any change is applied.
            List<PackageProbingResult> localPackages = _packageHelper.Probe(deploymentPath);

            // Create a new list of joined packages containing all packages from the local folder and all infos from the server.
            List<JoinedPackageContainer> joinedPackages = localPackages.Select(packageProbingResult => new JoinedPackageContainer
            {
                LocalPackage = packageProbingResult,
                ServerPackage = serverPackages.SingleOrDefault(packageInfoInternal => packageInfoInternal.PackageName == packageProbingResult.PackageName)
            }).ToList();

            // 3. Check for deleted packages.
            List<JoinedPackageContainer> deletedPackages = joinedPackages.Where(packageItem => packageItem.ServerPackage == null).ToList();

            // 4. Check for updated packages.
            List<JoinedPackageContainer> updatedPackages = joinedPackages.Where(packageItem => packageItem.ServerPackage != null && packageItem.LocalPackage.Manifest.Version < packageItem.ServerPackage.Version).ToList();

            // 5. Check for new packages.
            List<PackageInfoInternal> newServerPackages = serverPackages.Where(serverPackageItem => localPackages.All(localPackageItem => serverPackageItem.PackageName != localPackageItem.PackageName)).ToList();

            // 6. Apply changes.
            // Delete and re-download changed packages.
            foreach (var packageItem in updatedPackages)
            {
                _logger.Info($@"Found updated package {packageItem.LocalPackage.PackageName} on server. Updating locally as well... ");
                DownloadPackage(packageItem.LocalPackage.PackageName, _packageService, deploymentPath);
            }

            // Delete removed packages.
            foreach (var packageItem in deletedPackages)
            {
                _logger.Info($@"Found deleted package {packageItem.LocalPackage.PackageName} on server. Deleting locally as well... ");
                // Deletion targets the folder holding the manifest file, not a path built from the
                // package name as downloads use.
                DeleteLocalPackage(Path.GetDirectoryName(packageItem.LocalPackage.ManifestFilename));
            }

            // Download new packages.
            foreach (PackageInfoInternal packageInfoInternal in newServerPackages)
            {
                _logger.Info($@"Found new package {packageInfoInternal.PackageName}. Starting download... ");
                DownloadPackage(packageInfoInternal.PackageName, _packageService, deploymentPath);
            }

            _logger.Info("Bootstrapping done...");
        }

        /// <summary>
        /// The folder is machine-wide under common application data, so all users share one
        /// deployment.
        /// </summary>
        public string GetDeploymentPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Evvovik", "Sidexis4", "Packages");
        }

        #region Local deployment

        /// <summary>
        /// A missing folder is a no-op. A failure is logged and swallowed so that the remaining
        /// deletions still run.
        /// </summary>
        private void DeleteLocalPackage(string packageDirectory)
        {
            try
            {
                if (Directory.Exists(packageDirectory))
                {
                    _logger.Info("Deleting package directory - " + packageDirectory);
                    Directory.Delete(packageDirectory, true);
                }
            }
            catch (Exception e)
            {
                _logger.Error("Deleting package directory - " + packageDirectory + " failed", e);
            }
        }

        private void DownloadPackage(string packageName,
            IPackageService packageService,
            string modulesDir)
        {
            // The package bytes are fetched before the existing folder is touched, so the old copy
            // stays in place if the fetch throws. The whole archive is held in memory.
            using (ZipArchive archive = new ZipArchive(new MemoryStream(packageService.Get(packageName)), ZipArchiveMode.Read))
            {
                string packageDirectory = Path.Combine(modulesDir, packageName);
                if (Directory.Exists(packageDirectory))
                {
                    _logger.Info("Deleting existing package directory - " + packageDirectory);
                    // The folder is wiped rather than overwritten, so files dropped from the new
                    // version do not remain.
                    Directory.Delete(packageDirectory, true);
                }
                _logger.Info("Creating package directory - " + packageDirectory);
                Directory.CreateDirectory(packageDirectory);

                foreach (ZipArchiveEntry archiveEntry in archive.Entries)
                {
                    ExtractPackageItem(packageDirectory, archiveEntry);
                }
            }
        }

        private void ExtractPackageItem(string packageDirectory, ZipArchiveEntry archiveEntry)
        {
            // An entry such as "../x.dll" resolves outside the package folder and is logged and
            // skipped without writing anything.
            if (!IsInsideDirectory(packageDirectory, Path.Combine(packageDirectory, archiveEntry.FullName)))
            {
                _logger.Error("Skipping package item " + archiveEntry.FullName + " outside of package directory - " + packageDirectory);
                return;
            }
            // Subfolders are created before the length check, so a zero-length entry inside a
            // subpath still gets its folders.
            EnsureDirectories(packageDirectory, archiveEntry.FullName);
            // Zero-length entries produce no file at all, including directory entries whose names
            // end in "/".
            if (archiveEntry.Length <= 0L)
            {
                _logger.Info("Skipping empty package item " + archiveEntry.FullName);
            }
            else
            {
                _logger.Info("Extracting package item " + archiveEntry.Name + " in directory - " + packageDirectory);
                // The entry length is cast to int for the read, so an entry's size must fit in an
                // int.
                byte[] array = archiveEntry.Open().ReadAllBytes((int)archiveEntry.Length);
                File.WriteAllBytes(Path.Combine(packageDirectory, archiveEntry.FullName), array);
            }
        }

        /// <summary>
        /// The root is normalized to end in exactly one separator, so "C:\P\Pkg" does not accept
        /// "C:\P\PkgOther\x" by prefix. The comparison ignores case.
        /// </summary>
        private static bool IsInsideDirectory(string directory, string path)
        {
            string root = Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private void EnsureDirectories(string packageDirectory, string fileName)
        {
            _logger.Info("Ensure subfolder for package directory - " + packageDirectory + " and file " + fileName + " exists");
            //We need to check if the filename exists with a subpath and if yes we create the directories for it
            if (fileName != null && fileName.IndexOf("/", StringComparison.Ordinal) > 0)
            {
                CreateSubdirectoriesForPath(packageDirectory, fileName);
            }
        }

        /// <summary>
        /// Example: "a/b/c.dll" creates "a", then "a/b", and stops at "c.dll". The loop also ends
        /// when the next slash is at index 0 or is the last character.
        /// </summary>
        private void CreateSubdirectoriesForPath(string rootPath, string remainder)
        {
            int length;
            while (remainder != null
                && (length = remainder.IndexOf("/", StringComparison.Ordinal)) > 0
                && length < remainder.Length - 1)
            {
                string subdirectoryName = remainder.Substring(0, length);
                Directory.CreateDirectory(Path.Combine(rootPath, subdirectoryName));
                rootPath = Path.Combine(rootPath, subdirectoryName);
                remainder = remainder.Substring(length + 1);
            }
        }

        #endregion
    }
}
