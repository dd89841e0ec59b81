/*
 * Four lower-case states; scheduled is 0, so an unset value reads as scheduled.
 */
namespace Evvovik.Api.AppServices.V5.Types.Order
{
    public enum OrderState
    {
        scheduled,
        accepted,
        inProgress,
        completed
    }
}
