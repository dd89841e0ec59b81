/*
 * Both enums mix two spellings, such as asc 0 and Ascending 2, each with its own number.
 */
namespace Evvovik.Api.AppServices.V5.Types.Patient
{
    public enum SearchMode
    {
        lax,
        strict,
        OR,
        AND
    }

    public enum SearchOrder
    {
        asc,
        desc,
        Ascending,
        Descending
    }
}
