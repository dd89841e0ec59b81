/*
 * User roles with explicit values starting at zero, so Doctor is the default value.
 */
namespace Evvovik.Api.Common.V1.DomainModel
{
  public enum UserRole
  {
    Doctor = 0,
    DentalAssistant = 1,
    RadiologyTech = 2,
  }
}
