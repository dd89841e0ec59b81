/*
 * Lets callers raise scroll-up and scroll-down requests for the patient list to whoever subscribes
 * to the matching events.
 */
using System;
using Evvovik.Sidexis.Business.Common.Contracts.PatientManagement;

namespace Evvovik.Sidexis.Business.Common.PatientManagement
{
  public class PatientManagementEventReceiver : IPatientManagementEventReceiver
  {
    /// <summary>
    /// Each event starts with an empty handler, so raising it with no subscribers does nothing.
    /// </summary>
    public event Action PatientListScrollUpEvent = () => {};
    public event Action PatientListScrollDownEvent = () => {};

    public void PerformParientListScrollUpEvent()
    {
      // Subscribers run synchronously on the caller's thread, in subscription order.
      if (PatientListScrollUpEvent != null)
        PatientListScrollUpEvent();
    }

    public void PerformPatientListScrollDownEvent()
    {
      if (PatientListScrollDownEvent != null)
        PatientListScrollDownEvent();
    }
  }
}
