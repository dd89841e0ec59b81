/*
 * Error codes 1 to 7 for populating a media share, covering the file server service and its size
 * parameter, a missing source, and directory rename, move and copy failures.
 */
namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
  public static class PopulateMediaShareErrorCode
  {
    public const int CouldNotStartOrStopLanmanServerService = 1;
    public const int ReadLanmanServerSizeParameterError = 2;
    public const int WriteLanmanServerSizeParameterError = 3;
    public const int ServerSetupSourceDoesNotExist = 4;
    public const int RenameSiconstDirectory = 5;
    public const int CanNotMoveDirectoriesFromSecureToPublicPdata = 6;
    public const int CopyOperationFailed = 7;
  }
}
