/*
 * Error codes 1 to 13 for gathering client prerequisites: registry reads, service discovery,
 * environment and job data, migration status, and version detection.
 */
namespace VelnoLin.Business.Provisioning.TransitionSteps
{
  public static class RetrieveClientPrerequisitesErrorCode
  {
    public const int ReadPreviousVersionFromRegistryFailed = 1;
    public const int PreviousVersionInvalidValue = 2;
    public const int ReadDeploymentShareFromRegistryFailed = 3;
    public const int DeploymentShareKeyNotFound = 4;
    public const int CannotFindServiceDiscoveryFile = 5;
    public const int RetrieveEnvironmentInfoFailed = 6;
    public const int RetrieveServerJobDataFailed = 7;
    public const int UpdateFromServerJobFailed = 8;
    public const int RetrieveMigrationStatusFailed = 9;
    /// <summary>
    /// Unlike its neighbours, this code names a required migration on the server rather than a
    /// failed read.
    /// </summary>
    public const int ServerMigrationRequired = 10;
    public const int UpdateFromClientJobFailed = 11;
    public const int DetermineXgVersionFailed = 12;
    public const int DetermineS4VersionFailed = 13;
  }
}
