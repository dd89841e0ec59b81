namespace Evvovik.Api.Common.V2.DomainModel
{
  public interface IPatientForOrderSummary : IPatientSummary
  {
    bool IsPatientPregnant { get; }
  }
}
