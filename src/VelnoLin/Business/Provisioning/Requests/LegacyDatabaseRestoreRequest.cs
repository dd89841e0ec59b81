/*
 * Adds a settable PdataPath to the database restore request, for the legacy restore contract.
 */
namespace VelnoLin.Business.Provisioning.Requests
{
    using VelnoLin.Business.Provisioning.Contracts;

    public class LegacyDatabaseRestoreRequest : DatabaseRestoreRequest, ILegacyDatabaseRestore
    {
        public string PdataPath { get; set; }
    }
}
