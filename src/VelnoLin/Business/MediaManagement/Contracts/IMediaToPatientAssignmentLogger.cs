/*
 * Logs that a medium was reassigned from its original patient import data to a newly assigned
 * patient, with both given as PatientImportInfo.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.PatientManagement.Contracts;

namespace VelnoLin.Business.MediaManagement.Contracts
{
    public interface IMediaToPatientAssignmentLogger
    {
        void LogReassignmentOfPatient(IMediaBaseModel mediaBaseModel, PatientImportInfo originalPatient, PatientImportInfo assignedPatient);
    }
}
