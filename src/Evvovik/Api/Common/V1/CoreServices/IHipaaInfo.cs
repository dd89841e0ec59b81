/*
 * Flags saying which patient identifiers and the patient image may be shown.
 */
namespace Evvovik.Api.Common.V1.CoreServices
{
  public interface IHipaaInfo
  {
    bool ShowCardId { get; }
    bool ShowLastName { get; }
    bool ShowFirstName { get; }
    bool ShowBirthDate { get; }
    bool ShowPatientImage { get; }
  }
}
