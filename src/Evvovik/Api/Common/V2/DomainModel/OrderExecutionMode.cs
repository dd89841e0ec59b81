namespace Evvovik.Api.Common.V2.DomainModel
{
  public enum OrderExecutionMode
  {
    AutoAccept,
    Manual
  }
}
