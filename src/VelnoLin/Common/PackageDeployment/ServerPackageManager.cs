/*
 * Keeps an in-memory list of deployment packages that are stored as zip files under a
 * "PackageDeployment" folder on a media share, and keeps that folder and the list in step. The
 * constructor creates the folder if it is missing and fills the list from the package helper's
 * probe results. Saving deletes any earlier copy, then writes the zip and a serialized manifest
 * into a folder named after the package. Deleting removes that folder and the list entry, and
 * loading reads the zip bytes back. Each read or change of the list, and the file work that goes
 * with it, runs while holding the monitor on the list object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools;

namespace VelnoLin.Common.PackageDeployment
{
  internal class ServerPackageManager : IServerPackageManager
  {
    public const string ManifestFileName = "manifest.xml";
    private readonly ISecureMediaShare _mediaShare;
    /// <summary>
    /// The list is also the lock object for every method here. Entries hold lower-cased names, and
    /// lookups ignore case.
    /// </summary>
    private readonly List<PackageInfoInternal> _packages;
    private readonly ILogger _logger;
    private IPackageHelper _packageHelper;

    public ServerPackageManager(ISecureMediaShare mediaShare, IPackageHelper packageHelper, ILoggerService loggerService)
    {
      _packageHelper = packageHelper;
      _mediaShare = mediaShare;
      _logger = loggerService.GetLogger(this.GetType());
      _packages = new List<PackageInfoInternal>();

      _logger.Info("Enabling ServerPackageManager. Start Probing for packages...");
      // Probe logs its exceptions and does not rethrow them, so construction still succeeds, with
      // an empty or partial list, when the share is unreachable.
      Probe();
    }

    public IEnumerable<PackageInfoInternal> Packages
    {
      get
      {
        lock (_packages)
        {
          // Returns a copy so callers can enumerate it while other threads save or delete
          // packages.
          return _packages.ToList();
        }
      }
    }

    private void Probe()
    {
      try
      {
        var path = this.GetPackageRootPath();
        if (!Directory.Exists(path))
        {
          _logger.Info("Creating package root path - " + path);
          Directory.CreateDirectory(path);
        }

        bool lockTaken = false;
        try
        {
          // Because lockTaken is passed by ref, the finally block releases the monitor only if it
          // was actually acquired.
          Monitor.Enter(_packages, ref lockTaken);
          foreach (var probingResult in _packageHelper.Probe(path))
          {
            DoAddPackageInfo(probingResult.PackageName, probingResult.Manifest);
          }
        }
        finally
        {
          if (lockTaken)
          {
            Monitor.Exit(_packages);
          }

        }

      }
      catch (Exception e)
      {
        _logger.Error($"Exception while probing for packages...", e);
      }
    }

    private string GetPackageRootPath()
    {
      return Path.Combine(_mediaShare.UncPath, "PackageDeployment");
    }
    public void SaveOrUpdatePackage(string packageName, byte[] zippedPackage)
    {
      _logger.Info($"Save or update request for package {packageName} received");
      try
      {
        AssertPackageNameCorrect(packageName);
        // The manifest is read from the zip before the lock is taken or any file is touched. A zip
        // without a readable manifest therefore fails while the old package is still intact.
        var manifest = _packageHelper.LoadManifestFromZippedPackage(zippedPackage);
        bool lockTaken = false;
        try
        {
          Monitor.Enter(_packages, ref lockTaken);
          // The monitor is reentrant, so the nested lock inside TryDelete does not block this
          // thread. Removing the old entry first keeps the add below from leaving two entries
          // under one name.
          this.TryDelete(packageName);

          var directoryName = this.GetPackageDirectoryName(packageName);

          var manifestFile = Path.Combine(directoryName, ManifestFileName);

          _logger.Info("Creating package directory - " + directoryName);
          Directory.CreateDirectory(directoryName);
          var packageFile = GetPackageFileName(packageName);
          _logger.Info($"Storing package content to file - {packageFile}");
          // If a write fails from here on, the old package is already deleted and no new entry is
          // added. The exception is logged and rethrown.
          File.WriteAllBytes(packageFile, zippedPackage);

          _logger.Info($"Storing package manifest to file - {manifestFile}");
          var manifestContent = ManifestSerialization.SerializeManifest(manifest);
          File.WriteAllBytes(manifestFile, manifestContent);

          this.DoAddPackageInfo(packageName, manifest);
        }
        finally
        {
          if (lockTaken)
          {
            Monitor.Exit(_packages);
          }
        }
      }
      catch (Exception e)
      {
        _logger.Error($"Save or update of package - {packageName} failed", e);
        throw;
      }
    }

    private string GetPackageFileName(string packageName)
    {
      // For the name "ct-update_2", this gives
      // <share>\PackageDeployment\ct-update_2\ct-update_2.zip, built from the name as passed, not
      // the lower-cased one.
      return Path.Combine(this.GetPackageDirectoryName(packageName), packageName + ".zip");
    }

    private string GetPackageDirectoryName(string packageName)
    {
      return Path.Combine(this.GetPackageRootPath(), packageName);
    }

    private void DoAddPackageInfo(string packageName, ManifestInfo manifest)
    {
      this._logger.Info(String.Format("Adding package info for package: {0} / Version {1} / {2}", packageName, manifest.Version, manifest.ProductDescription));
      // The stored name is lower-cased, but the file location keeps the caller's casing.
      this._packages.Add(new PackageInfoInternal(packageName.ToLowerInvariant(), manifest.ProductDescription, this.GetPackageFileName(packageName), manifest.Version));
    }

    public void TryDelete(string packageName)
    {
      try
      {
        _logger.Info("Trying to delete package: " + packageName);

        AssertPackageNameCorrect(packageName);
        List<PackageInfoInternal> items = _packages; // ensure to lock using the same object
        bool lockTaken = false;
        try
        {
          Monitor.Enter(items, ref lockTaken);
          var packageInfo = this.TryGetPackageByName(packageName);

          // An unknown name is a silent no-op. A folder on disk with that name is left in place
          // when no list entry matches.
          if (packageInfo == null)
          {
            return;
          }

          var directoryName = this.GetPackageDirectoryName(packageName);
          if (Directory.Exists(directoryName))
          {
            _logger.Info("Deleting package directory - " + directoryName);
            Directory.Delete(directoryName, true);
          }

          // The entry is removed only after the folder delete succeeds. A failed delete leaves the
          // entry listed and rethrows.
          _packages.Remove(packageInfo);
        }
        finally
        {
          if (lockTaken)
          {
            Monitor.Exit(items);
          }
        }
      }
      catch (Exception e)
      {
        _logger.Error("Deleting package - " + packageName + " failed", e);
        throw;
      }
    }

    private PackageInfoInternal TryGetPackageByName(string packageName)
    {
      // SingleOrDefault throws if two entries match ignoring case, and it returns null when none
      // match.
      return _packages.SingleOrDefault(packageInfoInternal => packageInfoInternal.PackageName.Equals(packageName, StringComparison.InvariantCultureIgnoreCase));
    }

    /// <summary>
    /// Rejects null or blank names, invalid path characters, '\', '/', "..", inner spaces and leading or
    /// trailing dots. This keeps the name to a single folder under the package root. "ct-update_2"
    /// passes and "a..b" fails.
    /// </summary>
    private static void AssertPackageNameCorrect(object packageName)
    {
      // The argument is cast to string, so passing any other object type throws
      // InvalidCastException rather than one of the messages below.
      if (string.IsNullOrWhiteSpace((string)packageName))
      {
        throw new Exception("packageName must not be empty.");
      }

      if (((string)packageName).IndexOfAny(Path.GetInvalidPathChars()) >= 0)
      {
        throw new Exception("packageName contains illegal characters.");
      }

      if (packageName.ToString().Contains("\\"))
      {
        throw new Exception("packageName must not contain '\\'");
      }

      if (packageName.ToString().Contains("/"))
      {
        throw new Exception("packageName must not contain '/'");
      }

      if (packageName.ToString().Trim().Contains(".."))
      {
        throw new Exception("packageName must not contain '..'");
      }

      if (packageName.ToString().Trim().Contains(" "))
      {
        throw new Exception("packageName must not contain ' '");
      }

      if (packageName.ToString().Trim().StartsWith("."))
      {
        throw new Exception("packageName must not start with '.'");
      }

      if (packageName.ToString().Trim().EndsWith("."))
      {
        throw new Exception("packageName must not end with '.'");
      }
    }

    public PackageContainer LoadPackage(string packageName)
    {
      _logger.Debug("Trying to load package " + packageName);
      bool lockTaken = false;
      try
      {
        Monitor.Enter(_packages, ref lockTaken);
        var package = this.TryGetPackageByName(packageName);
        if (package == null)
        {
          _logger.Warn("Trying to load non-existing package " + packageName);
          // A missing package returns null instead of throwing, so callers must check the result.
          return null;
        }
        // The zip is read under the lock, so a concurrent save or delete in this process cannot
        // swap the file mid-read. A file removed outside this class makes ReadAllBytes throw to
        // the caller.
        return new PackageContainer()
        {
          FileName = Path.GetFileName(package.PackageFileLocation),
          PackageContent = File.ReadAllBytes(package.PackageFileLocation),
        };

      }
      finally
      {
        if (lockTaken)
        {
          Monitor.Exit(_packages);
        }
      }
    }
  }
}
