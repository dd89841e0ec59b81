/*
 * Extends the restore request with PdataPath, the base folder for DatabaseRestoreStep's follow-up
 * script.
 */
namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public class DatabaseRestoreRequestExtended : DatabaseRestoreRequest
    {
        public string PdataPath { get; set; }
    }
}
