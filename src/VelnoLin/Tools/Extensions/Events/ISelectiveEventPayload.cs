namespace VelnoLin.Tools.Extensions.Events
{
    using System;

    /// <summary>
    /// A payload that implements this can be delivered selectively. The trigger says how delivery
    /// was requested, and IsPatientRelated filters by patient.
    /// </summary>
    public interface ISelectiveEventPayload
    {
        /// <summary>
        /// The trigger values are declared in SelectiveEventTrigger.
        /// </summary>
        SelectiveEventTrigger EventTrigger { get; }
        /// <summary>
        /// Is patient related. 
        /// </summary>
        /// <param name="patientGuid">The patient id</param>
        /// <returns>True : Patient is related to the event. False : Patient is not related to the event. Null :  Indeterminate (if the event payload contains no patient related information)</returns>
        bool? IsPatientRelated(Guid patientGuid);
    }
}
