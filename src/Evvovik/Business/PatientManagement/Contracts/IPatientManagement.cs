/*
 * Registers a patient, given as a model, a Guid or an int id, and shows either the timeline or the
 * exposure phase; display views are registered through their own method.
 */
using System;
using VelnoLin.Business.PatientManagement.Contracts;

namespace Evvovik.Business.PatientManagement.Contracts
{
    public interface IPatientManagement
    {
        void RegisterPatientDisplayView(IPatientDisplayModel displayModel);
        void RegisterPatientAndShowTimeline(IPatientModel patient);
        void RegisterPatientAndShowTimeline(Guid patientGuid, IPatientDisplayModel patientDisplayModel);
        void RegisterPatientAndShowTimeline(int patientId, IPatientDisplayModel patientDisplayModel);
        void RegisterAndShowExposurePhase(IPatientModel patient);
    }
}
