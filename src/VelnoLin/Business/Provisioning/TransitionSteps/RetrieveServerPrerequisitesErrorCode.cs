/*
 * Error codes 1 to 7 for server prerequisites; the first two match the client codes, but later
 * numbers differ, so the two sets are not interchangeable.
 */
namespace VelnoLin.Business.Provisioning.TransitionSteps
{
  public static class RetrieveServerPrerequisitesErrorCode
  {
    public const int ReadPreviousVersionFromRegistryFailed = 1;
    public const int PreviousVersionInvalidValue = 2;
    public const int ReadServerSetupSourceFromRegistryFailed = 3;
    public const int ServerSetupSourceKeyNotFound = 4;
    public const int DetermineXgVersionFailed = 5;
    public const int DetermineS4VersionFailed = 6;
    public const int UpdateFromServerJobFailed = 7;
  }
}
