using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Infrastructure.Core.IO
{
  /// <summary>
  /// Represents an UNC name consisting of host name, share name and optional file name.
  /// </summary>
  public class UncName : ILocationName
  {
    /// <summary>
    /// Empty name instance.
    /// </summary>
    private static readonly UncName _empty;

    /// <summary>
    /// Pattern that indicates the start of a UNC name (path name identifying
    /// a location on a network).
    /// </summary>
    private static readonly string _uncIndicator;

    /// <summary>
    /// Host name.
    /// </summary>
    private string _hostName;

    /// <summary>
    /// Share name.
    /// </summary>
    private string _shareName;

    /// <summary>
    /// Object name.
    /// </summary>
    private string _objectName;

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
    /// Initializes static members.
    /// </summary>
    static UncName()
    {
      _empty = new UncName();
      // Two separator characters, so on Windows this is a double backslash, the prefix every
      // accepted name must start with.
      _uncIndicator = new string(Path.DirectorySeparatorChar, 2);
    }

    /// <summary>
    /// Parses a UNC name.
    /// </summary>
    /// <param name="name">Specification of a UNC name.</param>
    /// <param name="isFolder">Indicator whether name describes a folder name.</param>
    public UncName(string name, bool isFolder)
    {
      Parse(name, isFolder);
    }

    /// <summary>
    /// The empty (valid) name.
    /// </summary>
    private UncName()
    {
      Clear();
      IsValid = true;
      ErrorMessage = string.Empty;
    }

    /// <summary>
    /// Gets an instance of invalid UncName instance.
    /// </summary>
    /// <param name="errorMessage">Error message text.</param>
    /// <param name="args">Arguments used in error message string.</param>
    /// <returns>Invalid UncName instance.</returns>
    public static UncName CreateInvalidName(string errorMessage, params object[] args)
    {
      // A call without extra arguments passes an empty array, not null, so it still goes through
      // string.Format. A message with literal braces then needs them doubled, or Format throws.
      if (args == null)
      {
        UncName invalidName = new UncName
        {
          IsValid = false
        };
        invalidName.ErrorMessage = errorMessage ?? string.Empty;

        return invalidName;
      }
      else
      {
        UncName invalidName = new UncName();
        invalidName.IsValid = false;
        invalidName.ErrorMessage = (errorMessage == null) ? string.Empty : string.Format(errorMessage, args);

        return invalidName;
      }
    }

    /// <summary>
    /// Empty name instance.
    /// </summary>
    public static UncName Empty
    {
      get { return _empty; }
    }

    /// <summary>
    /// Indicates whether name is a valid UNC name.
    /// </summary>
    public bool IsValid { get; private set; }

    /// <summary>
    /// Error message describing reason why validation failed.
    /// </summary>
    public string ErrorMessage { get; private set; }

    /// <summary>
    /// Code indicating reason why validation failed.
    /// 0 - No error.
    /// 1 - Name has not yet been validated.
    /// 2 - Name is empty.
    /// 3 - Name has invalid format.
    /// 100 - Unexpected error has occurred.
    /// </summary>
    public int ErrorCode { get; private set; }

    /// <summary>
    /// Indicates whether UNC name describes a folder name. If this is false, then
    /// UNC name describes a file.
    /// </summary>
    public bool IsFolder
    {
      // Unlike the other accessors this does not check validity. It returns the flag given to
      // Parse even when parsing failed.
      get { return _isFolder; }
    }

    /// <summary>
    /// Host name of UNC name.
    /// </summary>
    public string HostName
    {
      get
      {
        if (!IsValid)
          throw new InvalidOperationException("Access to invalid UNC name attempted. " + ErrorMessage);

        return _hostName;
      }
    }

    /// <summary>
    /// Share name of UNC name. Share name can be the name of a file
    /// system share.
    /// </summary>
    public string ShareName
    {
      get
      {
        if (!IsValid)
          throw new InvalidOperationException("Access to invalid UNC name attempted. " + ErrorMessage);

        return _shareName;
      }
    }

    /// <summary>
    /// Object name of UNC name, relative to share. Object name can be the name of a
    /// file or folder system object.
    /// </summary>
    public string ObjectName
    {
      get
      {
        if (!IsValid)
          throw new InvalidOperationException("Access to invalid UNC name attempted. " + ErrorMessage);

        return _objectName;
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
          throw new InvalidOperationException("Access to invalid UNC name attempted. " + ErrorMessage);

        return _folderList;
      }
    }

    /// <summary>
    /// UNC name's root path name part. It has the form
    /// '\\' + UNC host name + '\' + UNC share name.
    /// </summary>
    public string RootPath
    {
      get
      {
        if (!IsValid)
          throw new InvalidOperationException("Access to invalid UNC name attempted. " + ErrorMessage);

        // Host "srv" and share "data" give "\\srv\data".
        return _uncIndicator + _hostName + Path.DirectorySeparatorChar + _shareName;
      }
    }

    /// <summary>
    /// File's name of UNC name. Empty if UNC name describes a folder.
    /// </summary>
    public string FileName
    {
      get
      {
        if (!IsValid)
          throw new InvalidOperationException("Access to invalid UNC name attempted. " + ErrorMessage);

        return _fileName;
      }
    }

    /// <summary>
    /// Indicates whether UNC name refers to a UNC name on local host.
    /// </summary>
    public bool IsOnLocalHost
    {
      get
      {
        if (!IsValid)
          throw new InvalidOperationException("Access to invalid UNC name attempted. " + ErrorMessage);

        return NetworkHostHandler.IsOnLocalHostFast(_hostName);
      }
    }

    /// <summary>
    /// Gets string representation of UNC name.
    /// </summary>
    /// <returns>String representation of UNC name.</returns>
    public override string ToString()
    {
      if (!IsValid)
        throw new InvalidOperationException("Access to invalid UNC name attempted. " + ErrorMessage);

      // This is a reference comparison, so only the shared static instance matches, not a name
      // that parses to empty parts.
      if (this == Empty)
      {
        return string.Empty;
      }

      if (string.IsNullOrEmpty(_objectName))
      {
        return RootPath;
      }

      return Path.Combine(RootPath, _objectName);
    }

    /// <summary>
    /// Gets string containing message information for logging.
    /// </summary>
    /// <returns>Descriptive text for log entry.</returns>
    public string ToLogMessageInternal()
    {
      if (!IsValid)
      {
        return "UNC name is invalid. " + ErrorMessage;
      }

      if (this == Empty)
      {
        return "UNC name is empty.";
      }

      return "UNC name: '" + (string.IsNullOrEmpty(_objectName) ? RootPath : ToString()) + "'.";
    }

    /// <summary>
    /// Clears all UNC name's properties.
    /// </summary>
    private void Clear()
    {
      _hostName = string.Empty;
      _shareName = string.Empty;
      _objectName = string.Empty;
      _fileName = string.Empty;
      _folderList = new List<string>();
    }

    /// <summary>
    /// Parses UNC name specification into UNC name's properties.
    /// </summary>
    /// <param name="name">Specification of a UNC name.</param>
    /// <param name="isFolder">Indicator whether name describes a folder name.</param>
    private void Parse(string name, bool isFolder)
    {
      // Reset first so that a failed parse never leaves values from an earlier parse behind.
      Clear();
      _isFolder = isFolder;
      // Preset to invalid with code 1, so every early return below leaves the name invalid with
      // its own message.
      IsValid = false;
      ErrorMessage = "Parsing UNC name has not yet been completed.";
      ErrorCode = 1;

      try
      {
        if (string.IsNullOrWhiteSpace(name))
        {
          ErrorMessage = "Cannot parse UNC name. Name is empty.";
          ErrorCode = 2;
          return;
        }

        string rest = name.Trim();

        if (!rest.StartsWith(_uncIndicator))
        {
          ErrorMessage = "UNC name '" + name + "' has invalid format.";
          ErrorCode = 3;
          return;
        }

        // For example, "\\srv\data\a\b.txt" becomes "srv\data\a\b.txt".
        rest = rest.Substring(_uncIndicator.Length);

        if (string.IsNullOrWhiteSpace(rest))
        {
          ErrorMessage = "UNC name '" + name + "' has invalid format. At least host name and share name are expected.";
          ErrorCode = 3;
          return;
        }

        // Trimming again accepts blanks after the prefix, as in "\\ srv\data".
        rest = rest.Trim();

        bool endsWithSeparator = false;
        // Only one trailing separator is dropped. A second one leaves an empty last part, which is
        // rejected below.
        if (rest[rest.Length - 1] == Path.DirectorySeparatorChar)
        {
          rest = rest.Substring(0, rest.Length - 1);
          endsWithSeparator = true;
        }

        // Get host name, share name and remaining rest

        string[] parts = rest.Split(new char[] { Path.DirectorySeparatorChar });

        if (IsFolder)
        {
          // A folder needs host and share only. A file also needs a last part for its name, hence
          // three.
          if (parts.Length < 2)
          {
            ErrorMessage = "UNC name '" + name + "' has invalid format. At least host name and share name are expected.";
            ErrorCode = 3;
            return;
          }
        }
        else if (parts.Length < 3)
        {
          ErrorMessage = "UNC name '" + name + "' has invalid format. At least host name, share name and file name are expected.";
          ErrorCode = 3;
          return;
        }

        if (!IsFolder & endsWithSeparator)
        {
          ErrorMessage = "UNC name '" + name + "' has invalid format. File name must not end with a backslash.";
          ErrorCode = 3;
          return;
        }

        // Leading separators beyond the prefix, as in "\\\srv", produce an empty first part and
        // fail here.
        if (string.IsNullOrWhiteSpace(parts[0]))
        {
          ErrorMessage = "UNC name '" + name + "' has invalid format. Host name must not be empty.";
          ErrorCode = 3;
          return;
        }

        if (string.IsNullOrWhiteSpace(parts[1]))
        {
          ErrorMessage = "UNC name '" + name + "' has invalid format. Share name must not be empty.";
          ErrorCode = 3;
          return;
        }

        string fileName = string.Empty;
        List<string> folders = new List<string>();

        if (!IsFolder)
        {
          if (string.IsNullOrWhiteSpace(parts[parts.Length - 1]))
          {
            ErrorMessage = "UNC name '" + name + "' has invalid format. File name must not be empty.";
            ErrorCode = 3;
            return;
          }

          fileName = parts[parts.Length - 1].Trim();
        }

        string objectName = string.Empty;

        // Parts from index 2 on form the object name. For a folder all of them are folders; for a
        // file the last one is the file name. "\\srv\data\a\b.txt" as a file gives folders ["a"],
        // file "b.txt", object "a\b.txt". "\\srv\data\a\b\" as a folder gives folders ["a", "b"],
        // object "a\b".
        for (int index = 2; index < parts.Length; index++)
        {
          if (string.IsNullOrWhiteSpace(parts[index]))
          {
            ErrorMessage = "UNC name '" + name + "' has invalid format. Object name has empty part.";
            ErrorCode = 3;
            return;
          }

          if (IsFolder || index < parts.Length - 1)
            folders.Add(parts[index].Trim());

          // Each part is trimmed, so "a \ b" is stored as "a\b".
          objectName += parts[index].Trim();

          if (index < parts.Length - 1)
            objectName += Path.DirectorySeparatorChar;
        }

        // Fields are assigned only after every check has passed, so a rejected name keeps the
        // cleared values.
        _hostName = parts[0].Trim();
        _shareName = parts[1].Trim();
        _objectName = objectName;
        _fileName = fileName;
        _folderList = folders;

        ErrorMessage = string.Empty;
        ErrorCode = 0;
        IsValid = true;
      }
      catch (Exception ex)
      {
        // Clear again, because the exception may come after some state has already been changed.
        Clear();
        IsValid = false;
        ErrorMessage = ex.ToLogMessage("Error on parsing UNC name '{0}'.", name);
        ErrorCode = 100;
      }
    }

    /// <summary>
    /// Gets the full folder name, excluding UNC name's file name part.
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

        // The file name is never in this list, so for a file this is the containing folder:
        // "\\srv\data\a\b.txt" gives "\\srv\data\a". For a folder it matches ToString.
        string objectPath = string.Join(Path.DirectorySeparatorChar.ToString(CultureInfo.InvariantCulture), _folderList);

        // With no folders, Path.Combine is skipped and the result is just the root, "\\srv\data".
        if (string.IsNullOrEmpty(objectPath))
        {
          return RootPath;
        }

        return Path.Combine(RootPath, objectPath);
      }
    }

    public bool Exists(out string errorMessage)
    {
      return ShareHandler.Exists(this, out errorMessage);
    }
  }
}
