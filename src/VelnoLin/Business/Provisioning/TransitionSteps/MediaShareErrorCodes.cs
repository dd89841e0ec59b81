/*
 * Declares whether a media share is local or remote, and validation error codes 1 to 9 covering
 * missing, inaccessible or too small shares and rules for public versus secure shares.
 */
namespace VelnoLin.Business.Provisioning.TransitionSteps
{
  public enum MediaShareOption
  {
    Local = 0,
    Remote = 1
  }

  public static class MediaShareValidationErrorCode
  {
    public const int ShareNotSpecified = 1;
    public const int ShareNotAccessible = 2;
    public const int ShareNotOnFixedDrive = 3;
    public const int FreeSpaceValidationFailed = 4;
    public const int NotEnoughFreeSpace = 5;
    public const int CerecVerificationFailed = 6;
    public const int PublicAndSecureMediaSharesMustNotPointToTheSameLocation = 7;
    public const int PublicMediaShareMustNotContainSecurityRelevantData = 8;
    public const int ExistingSecureMediaShareHasMissingMandatoryData = 9;
  }
}
