/*
 * Validation outcome: a flag, a localized reason, and the found database name.
 */
namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface ISqlServerBackupFileValidationInfo
  {
    bool IsValid { get; }
    string LocalizedImpediment { get; }
    string FoundDatabaseName { get; }
  }
}
