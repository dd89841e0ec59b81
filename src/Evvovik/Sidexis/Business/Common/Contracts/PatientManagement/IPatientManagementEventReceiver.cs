/*
 * Lets scroll requests for the patient list be raised through the Perform methods and observed as
 * events.
 */
using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.PatientManagement
{
    public interface IPatientManagementEventReceiver
    {
        event Action PatientListScrollUpEvent;

        event Action PatientListScrollDownEvent;

        void PerformParientListScrollUpEvent();

        void PerformPatientListScrollDownEvent();
    }
}
