namespace Evvovik.Api.Common.V2.DomainModel
{
  /// <summary>
  /// The state of an order as the API reports it, one member for each state of the domain.
  /// </summary>
  public enum OrderState
  {
    Executing,
    Cancelled,
    Completed,
    Discontinued
  }
}
