namespace Evvovik.Business.Import.Contracts
{
    /// <summary>
    /// Whether an import item repeats media: none, media already stored for the patient (or by identifier), or an
    /// earlier item of the same import.
    /// </summary>
    public enum MediaDuplicationType
    {
        None,
        Duplicate,
        DuplicateImplicit
    }
}
