namespace Evvovik.Api.Common.V2.DomainModel
{
  /// <summary>
  /// The state of an order as the API reports it, one member for each state of the domain.
  /// </summary>
  public enum OrderState
  {
    Scheduled = 4,
    Accepted = 8,
    InProgress = 16,
    Completed = 128
  }
}
