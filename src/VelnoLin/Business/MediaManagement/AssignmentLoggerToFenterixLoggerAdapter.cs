/*
 * Logs media that was imported under a different patient than the one it came with, naming both
 * patients as "Last, First" in one info-level entry through a logger obtained once at
 * construction.
 */
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;


namespace VelnoLin.Business.MediaManagement
{
    /// <summary>
    /// Adapter class for the assignment logger.
    /// </summary>
    public class AssignmentLoggerToFenterixLoggerAdapter : IMediaToPatientAssignmentLogger
    {
        private readonly ILogger _logger;

        public AssignmentLoggerToFenterixLoggerAdapter(ILoggerService loggerService)
        {
            _logger = loggerService.GetLogger(typeof(AssignmentLoggerToFenterixLoggerAdapter));
        }

        public void LogReassignmentOfPatient(IMediaBaseModel mediaBaseModel, PatientImportInfo originalPatient, PatientImportInfo assignedPatient)
        {
            // The media appears through its ToString, and each patient is on its own line, for
            // example "Original [[ Doe, Jane. ]]".
            var message = $"{mediaBaseModel} imported with reassigned patient.\n" +
                            $"Original [[ {GetPatientName(originalPatient)}. ]]\n" +
                            $"Assigned [[ {GetPatientName(assignedPatient)}. ]]";
            _logger.Info(message);
        }

        private static string GetPatientName(PatientImportInfo patient)
        {
            // A null first or last name becomes an empty string here, giving for example "Doe, ".
            return patient.LastName + ", " + patient.FirstName;
        }
    }
}
