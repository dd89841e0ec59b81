using System.IO;

namespace VelnoLin.Infrastructure.Core.IO
{
    /// <summary>
    /// These numbers start at one and overlap other components' codes, so a code alone does not
    /// identify which component raised it.
    /// </summary>
    public static class LocalPathNameErrorCode
    {
        #region Constants and Enums

        /// <summary>Parsing incomplete</summary>
        public const int ParsingIncomplete = 1;

        /// <summary>Name is empty</summary>
        public const int NameIsEmpty = 2;

        /// <summary>
        ///     Filename is not a rooted path.
        /// </summary>
        public const int NoAbsolutePath = 3;

        /// <summary>Root path is empty</summary>
        public const int RootPathIsEmpty = 4;

        /// <summary>Root path is invalid</summary>
        public const int RootPathIsInvalid = 5;

        /// <summary>File name is missing</summary>
        public const int FileNameIsMissing = 6;

        /// <summary>
        /// A folder name within the path is empty.
        /// </summary>
        public const int FolderNameIsEmpty = 7;

        #endregion
    }
}
