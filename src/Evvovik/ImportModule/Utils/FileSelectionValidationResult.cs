namespace Evvovik.ImportModule.Utils
{
    /// <summary>
    /// The outcome of checking a selection of files and folders for import. A selection holds either files or one
    /// folder.
    /// </summary>
    public class FileSelectionValidationResult
    {
        public FileSelectionValidationResult(bool isEmpty, bool containsMultipleFolders, bool containsFolderAndFiles)
        {
            IsEmpty = isEmpty;
            ContainsMultipleFolders = containsMultipleFolders;
            ContainsFolderAndFiles = containsFolderAndFiles;
        }

        public bool IsEmpty { get; }

        public bool ContainsMultipleFolders { get; }

        public bool ContainsFolderAndFiles { get; }

        public bool IsValidFileSelection => !IsEmpty && !ContainsMultipleFolders && !ContainsFolderAndFiles;
    }
}
