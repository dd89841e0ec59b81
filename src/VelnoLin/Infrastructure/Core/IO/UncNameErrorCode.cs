namespace VelnoLin.Infrastructure.Core.IO
{
    /// <summary>
    /// Error codes for parsing network share names; values one to three also appear in the local
    /// path codes.
    /// </summary>
    public static class UncNameErrorCode
    {
        #region Constants and Enums

        /// <summary>Parsing incomplete</summary>
        public const int ParsingIncomplete = 1;

        /// <summary>Name is empty</summary>
        public const int NameIsEmpty = 2;

        /// <summary>No unc name found</summary>
        public const int NameHasInvalidFormat = 3;

        #endregion
    }
}
