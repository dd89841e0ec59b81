namespace Evvovik.Api.Common.V2.DomainModel
{
  /// <summary>
  /// Doctor is 0, so a default UserRole reads as Doctor.
  /// </summary>
  public enum UserRole
  {
    Doctor,
    DentalAssistant,
    RadiologyTech,
    Administrator,
    SurgeryNurse,
    Unknown
  }
}
