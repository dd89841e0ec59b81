using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Infrastructure.Core.IO
{
  /// <summary>
  /// Represents an absolute path on a local drive consisting of root path, folders and optional
  /// file name (the local counterpart of <see cref="UncName"/>).
  /// </summary>
  public class LocalPathName : ILocationName
  {
    /// <summary>
    /// Empty name instance.
    /// </summary>
    private static readonly LocalPathName _empty = new LocalPathName();

    /// <summary>
    /// Root path, e.g. "C:\".
    /// </summary>
    private string _rootPath;

    /// <summary>
    /// File name.
    /// </summary>
    private string _fileName;

    /// <summary>
    /// List, without root, of parent folders' names.
    /// </summary>
    private List<string> _folderList;

    /// <summary>
    /// Indicator whether name is a folder name.
    /// </summary>
    private bool _isFolder;

    /// <summary>
    /// Parses a local path name.
    /// </summary>
    /// <param name="name">Absolute local path.</param>
    /// <param name="isFolder">Indicator whether name describes a folder name.</param>
    public LocalPathName(string name, bool isFolder)
    {
      Parse(name, isFolder);
    }

    /// <summary>
    /// The empty (valid) name.
    /// </summary>
    private LocalPathName()
    {
      Clear();
      _isFolder = true;
      IsValid = true;
      ErrorMessage = string.Empty;
    }

    /// <summary>
    /// Gets an instance of invalid LocalPathName instance.
    /// </summary>
    /// <param name="errorMessage">Error message text.</param>
    /// <param name="args">Arguments used in error message string.</param>
    /// <returns>Invalid LocalPathName instance.</returns>
    public static LocalPathName CreateInvalidName(string errorMessage, params object[] args)
    {
      LocalPathName invalidName = new LocalPathName();
      invalidName.IsValid = false;
      invalidName.ErrorMessage = (errorMessage == null) ? string.Empty : (args == null || args.Length == 0 ? errorMessage : string.Format(errorMessage, args));

      return invalidName;
    }

    /// <summary>
    /// Empty name instance.
    /// </summary>
    public static LocalPathName Empty
    {
      get { return _empty; }
    }

    /// <summary>
    /// Indicates whether name is a valid local path name.
    /// </summary>
    public bool IsValid { get; private set; }

    /// <summary>
    /// Error message describing reason why validation failed.
    /// </summary>
    public string ErrorMessage { get; private set; }

    /// <summary>
    /// Code indicating reason why validation failed, see <see cref="LocalPathNameErrorCode"/>;
    /// 0 - No error, 100 - Unexpected error has occurred.
    /// </summary>
    public int ErrorCode { get; private set; }

    /// <summary>
    /// Indicates whether the name describes a folder. If this is false, then it describes a file.
    /// </summary>
    public bool IsFolder
    {
      get { return _isFolder; }
    }

    /// <summary>
    /// Root path of the name, e.g. "C:\".
    /// </summary>
    public string RootPath
    {
      get
      {
        if (!IsValid)
          throw new InvalidOperationException("Access to invalid local path name attempted. " + ErrorMessage);

        return _rootPath;
      }
    }

    /// <summary>
    /// List of folders' names, without including root name.
    /// </summary>
    public IEnumerable<string> Folders
    {
      get
      {
        if (!IsValid)
          throw new InvalidOperationException("Access to invalid local path name attempted. " + ErrorMessage);

        return _folderList;
      }
    }

    /// <summary>
    /// File's name. Empty if the name describes a folder.
    /// </summary>
    public string FileName
    {
      get
      {
        if (!IsValid)
          throw new InvalidOperationException("Access to invalid local path name attempted. " + ErrorMessage);

        return _fileName;
      }
    }

    /// <summary>
    /// A local path is always on the local host.
    /// </summary>
    public bool IsOnLocalHost
    {
      get { return true; }
    }

    /// <summary>
    /// Gets the full folder name, excluding the file name part.
    /// </summary>
    public string FolderFullPath
    {
      get
      {
        if (!IsValid)
          throw new InvalidOperationException("Access to invalid local path name attempted. " + ErrorMessage);

        if (this == Empty)
        {
          return string.Empty;
        }

        return Path.Combine(_rootPath, string.Join(Path.DirectorySeparatorChar.ToString(CultureInfo.InvariantCulture), _folderList));
      }
    }

    /// <summary>
    /// Gets string representation of the local path name.
    /// </summary>
    public override string ToString()
    {
      if (!IsValid)
        throw new InvalidOperationException("Access to invalid local path name attempted. " + ErrorMessage);

      if (this == Empty)
      {
        return string.Empty;
      }

      return _isFolder ? FolderFullPath : Path.Combine(FolderFullPath, _fileName);
    }

    /// <summary>
    /// Gets string containing message information for logging.
    /// </summary>
    public string ToLogMessageInternal()
    {
      if (!IsValid)
      {
        return "Local path name is invalid. " + ErrorMessage;
      }

      if (this == Empty)
      {
        return "Local path name is empty.";
      }

      return "Local path name: '" + ToString() + "'.";
    }

    /// <summary>
    /// Whether the folder or file exists; on false, errorMessage holds the reason.
    /// </summary>
    public bool Exists(out string errorMessage)
    {
      errorMessage = string.Empty;
      try
      {
        var path = ToString();
        if (_isFolder ? Directory.Exists(path) : File.Exists(path))
          return true;

        errorMessage = (_isFolder ? "Folder '" : "File '") + path + "' does not exist.";
        return false;
      }
      catch (Exception ex)
      {
        errorMessage = ex.ToLogMessage("Error on checking whether '{0}' exists.", ToLogMessageInternal());
        return false;
      }
    }

    /// <summary>
    /// Clears all properties.
    /// </summary>
    private void Clear()
    {
      _rootPath = string.Empty;
      _fileName = string.Empty;
      _folderList = new List<string>();
    }

    /// <summary>
    /// Parses a local path into root path, folders and file name.
    /// </summary>
    private void Parse(string name, bool isFolder)
    {
      Clear();
      _isFolder = isFolder;
      IsValid = false;
      ErrorMessage = "Parsing local path name has not yet been completed.";
      ErrorCode = LocalPathNameErrorCode.ParsingIncomplete;

      try
      {
        if (string.IsNullOrWhiteSpace(name))
        {
          ErrorMessage = "Cannot parse local path name. Name is empty.";
          ErrorCode = LocalPathNameErrorCode.NameIsEmpty;
          return;
        }

        string rest = name.Trim();

        if (!Path.IsPathRooted(rest))
        {
          ErrorMessage = "Local path name '" + name + "' is not an absolute path.";
          ErrorCode = LocalPathNameErrorCode.NoAbsolutePath;
          return;
        }

        string root = Path.GetPathRoot(rest);

        if (string.IsNullOrEmpty(root))
        {
          ErrorMessage = "Local path name '" + name + "' has no root path.";
          ErrorCode = LocalPathNameErrorCode.RootPathIsEmpty;
          return;
        }

        // A drive root ends with a separator ("C:\"); "C:" alone is relative to the drive's current
        // folder, and a root with two leading separators names a network share.
        if (root[root.Length - 1] != Path.DirectorySeparatorChar || root.StartsWith(new string(Path.DirectorySeparatorChar, 2), StringComparison.Ordinal))
        {
          ErrorMessage = "Local path name '" + name + "' has an invalid root path '" + root + "'.";
          ErrorCode = LocalPathNameErrorCode.RootPathIsInvalid;
          return;
        }

        rest = rest.Substring(root.Length);

        bool endsWithSeparator = rest.Length > 0 && rest[rest.Length - 1] == Path.DirectorySeparatorChar;
        if (endsWithSeparator)
        {
          rest = rest.Substring(0, rest.Length - 1);
        }

        string[] parts = rest.Length == 0 ? new string[0] : rest.Split(Path.DirectorySeparatorChar);

        if (!isFolder && (parts.Length == 0 || endsWithSeparator))
        {
          ErrorMessage = "Local path name '" + name + "' has no file name.";
          ErrorCode = LocalPathNameErrorCode.FileNameIsMissing;
          return;
        }

        List<string> folders = new List<string>();
        for (int index = 0; index < parts.Length; index++)
        {
          if (string.IsNullOrWhiteSpace(parts[index]))
          {
            ErrorMessage = "Local path name '" + name + "' has an empty folder name.";
            ErrorCode = LocalPathNameErrorCode.FolderNameIsEmpty;
            return;
          }

          if (isFolder || index < parts.Length - 1)
            folders.Add(parts[index].Trim());
        }

        _rootPath = root;
        _folderList = folders;
        _fileName = isFolder ? string.Empty : parts[parts.Length - 1].Trim();

        ErrorMessage = string.Empty;
        ErrorCode = 0;
        IsValid = true;
      }
      catch (Exception ex)
      {
        Clear();
        IsValid = false;
        ErrorMessage = ex.ToLogMessage("Error on parsing local path name '{0}'.", name);
        ErrorCode = 100;
      }
    }
  }
}
