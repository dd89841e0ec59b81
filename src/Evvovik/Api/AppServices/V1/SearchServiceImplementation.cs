/*
 * Declares search strictness and sort direction as lowercase enum members.
 */
namespace Evvovik.Api.AppServices.V1
{
    enum SearchMode { lax, strict }
    enum SearchOrder { asc, desc }
}
