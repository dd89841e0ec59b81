namespace Evvovik.Api.AppServices.V5.Types.Patient
{
    public enum SearchMode
    {
        lax,
        strict
    }

    public enum SearchOrder
    {
        asc,
        desc
    }
}
