/*
 * Checks a list of directories, creating each one that is missing and then probing it by writing
 * and deleting a test file. Paths are handled in order, and the first failure stops the check and
 * returns a message naming that path. An empty string means every directory passed. Each failure
 * is also logged before the message is returned.
 */
namespace WELVEZA.Business ;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
public abstract class FileSystemHelper {
  private static readonly ILogger _logger = LoggerService.GetInstance().GetLogger(typeof(FileSystemHelper));
  public static string AssureExistanceAndWriteAccess(IReadOnlyCollection<string> directoryCollection) {
    // Distinct means repeated paths are checked once, so {"a","a","b"} probes a and then b.
    foreach (string path in ((IEnumerable<string>) directoryCollection).Distinct<string>()) {
      if (!FileSystemHelper.TryToCreateFolderIfMissing(path))
        return "Couldn't create directory: '" + path + "'";
      if (!FileSystemHelper.TryToWriteToFolder(path))
        return "Error during testing file access in directory: '" + path + "'";
    }
    return string.Empty;
  }

  /// <summary>
  /// Catches any exception and returns false instead of throwing, and leaves an existing directory
  /// untouched.
  /// </summary>
  private static bool TryToCreateFolderIfMissing(string path) {
    try {
      if (!Directory.Exists(path))
        Directory.CreateDirectory(path);
    }
    catch (Exception ex) {
      _logger.Error(string.Format("[TryToCreateFolderIfMissing] Couldn't create directory: '{0}'. Exception was: '{1}'. Welveza will shutdown.", path, ex));
      return false;
    }
    return true;
  }

  private static bool TryToWriteToFolder(string path) {
    try {
      // A blank path is treated like a missing directory, so it gets the "does not exist" log
      // entry.
      if (string.IsNullOrWhiteSpace(path))
        throw new DirectoryNotFoundException();
      if (Directory.Exists(path)) {
        string testFile = Path.Combine(path, "accesstest.txt");
        // Appending and then deleting needs both write and delete rights; an existing
        // accesstest.txt in the folder is removed as well.
        File.AppendAllText(testFile, "access test");
        File.Delete(testFile);
      } else
        throw new DirectoryNotFoundException();
    }
    catch (DirectoryNotFoundException) {
      _logger.Error("[AssureExistanceAndWriteAccess] Directory " + path + " does not exist. Welveza will shutdown.");
      return false;
    }
    catch (Exception) {
      _logger.Error("[AssureExistanceAndWriteAccess] No permission to write to directory " + path + " Welveza will shutdown.");
      return false;
    }
    return true;
  }
}
