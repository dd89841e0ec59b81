using System;
using System.Collections.Generic;

namespace VelnoLin.Infrastructure.Core.IO
{
    /// <summary>
    /// Common contract for a parsed local path or network share name, including whether parsing
    /// succeeded.
    /// </summary>
    public interface ILocationName
    {
        #region Public Properties

        /// <summary>
        ///     <c>true</c> if this instance is valid; <c>false</c> otherwise.
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// Returns a text description of this instance for log output.
        /// </summary>
        string ToLogMessageInternal();

        /// <summary>
        ///     The optional error message when parsing the file name.
        /// </summary>
        string ErrorMessage { get; }

        /// <summary>
        ///     The optional error code when parsing the file name.
        /// </summary>
        int ErrorCode { get; }

        /// <summary>
        ///     Return the folder names of unc share object
        /// </summary>
        /// <returns>Folders.</returns>
        IEnumerable<string> Folders { get; }

        /// <summary>
        ///     <c>true</c> if this instance is a Folder; <c>false</c> otherwise.
        /// </summary>
        bool IsFolder { get; }

        /// <summary>
        ///     Return the full path
        /// </summary>
        /// <returns>System.String.</returns>
        string FolderFullPath { get; }
        /// <summary>
        /// The root part of the path, kept apart from the folder names and the file name.
        /// </summary>
        string RootPath { get; }

        /// <summary>
        /// The file name part of the path.
        /// </summary>
        string FileName { get; }
        /// <summary>
        ///     Return true of the object is located locally
        /// </summary>
        /// <returns><c>true</c> if [is on local host]; otherwise, <c>false</c>.</returns>
        bool IsOnLocalHost { get; }
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns whether the location exists; on false, errorMessage holds the reason.
        /// </summary>
        bool Exists(out string errorMessage);

        #endregion

    }
}
