namespace Evvovik.Business.Import.Contracts
{
    /// <summary>
    /// Sets the duplication type of import items, against the stored media and against each other.
    /// </summary>
    public interface IDuplicateChecker
    {
        void PerformCompleteCheck(IMediaImportItem[] itemsToUpdate);
    }
}
