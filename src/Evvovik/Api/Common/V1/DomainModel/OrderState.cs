/*
 * Order lifecycle states, whose explicit numeric values are not consecutive.
 */
namespace Evvovik.Api.Common.V1.DomainModel
{
  public enum OrderState
  {
    Scheduled = 4,
    Accepted = 8,
    InProgress = 16,
    Completed = 128,
  }
}
