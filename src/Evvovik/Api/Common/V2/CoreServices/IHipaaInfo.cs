namespace Evvovik.Api.Common.V2.CoreServices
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
