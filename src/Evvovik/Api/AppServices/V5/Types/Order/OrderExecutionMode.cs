/*
 * Two modes; Manual is 0, so an unset value means Manual.
 */
namespace Evvovik.Api.AppServices.V5.Types.Order
{
    public enum OrderExecutionMode
    {
        Manual,
        AutoAccept
    }
}
