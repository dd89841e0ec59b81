/*
 * Extends the restore contract with a settable data path.
 */
namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface ILegacyDatabaseRestore : IDatabaseRestore
  {
    string PdataPath { get; set; }
  }
}
