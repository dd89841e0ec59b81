using System;

namespace Evvovik.Api.Common.V2.Shell
{
    public interface IApplicationEvents
    {
        /// <summary>
        /// Each registration returns a handle; disposing it stops further callbacks.
        /// </summary>
        IDisposable RegisterForPatientRegistration(Action<PatientRegisteredPayload> callback);

        IDisposable RegisterForPatientModification(Action<PatientModifiedPayload> callback);
    }
}
