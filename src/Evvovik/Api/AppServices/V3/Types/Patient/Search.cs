namespace Evvovik.Api.AppServices.V3.Types.Patient
{
    /// <summary>
    /// Whether a patient search must match all the given fields or any of them.
    /// </summary>
    public enum SearchMode
    {
        All,
        Any
    }

    public enum SearchOrder
    {
        Ascending,
        Descending
    }
}
