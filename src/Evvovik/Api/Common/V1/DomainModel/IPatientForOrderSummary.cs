/*
 * Patient summary extended with a pregnancy flag for order handling.
 */
namespace Evvovik.Api.Common.V1.DomainModel
{
  public interface IPatientForOrderSummary : IPatientSummary
  {
    bool IsPatientPregnant { get; }
  }
}
