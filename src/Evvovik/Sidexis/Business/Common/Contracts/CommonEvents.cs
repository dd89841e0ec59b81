/*
 * Groups nested event types for a created exposure, opened settings or help, and a created or
 * updated patient, with each event carrying its payload through FenterixEvent.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions.Events;

namespace Evvovik.Sidexis.Business.Common.Contracts
{
    public class CommonEvents
    {
        public class ExposureCreatedEvent : FenterixEvent<IMediaBaseModel>
        {
        }

        public class SettingsOpenedEvent : FenterixEvent<object>
        {
        }

        public class HelpOpenedEvent : FenterixEvent<object>
        {
        }

        public class PatientCreatedEvent : FenterixEvent<IPatientModel>
        {

        }

        /// <summary>
        /// The payload holds the patient both before and after the change, so subscribers can
        /// compare the two states.
        /// </summary>
        public class PatientUpdatedEvent : FenterixEvent<UpdatedPatient>
        {

        }

        public class UpdatedPatient
        {
            /// <summary>
            /// Both references are stored as given, and neither is checked for null.
            /// </summary>
            public UpdatedPatient(IPatientModel oldPatient, IPatientModel updatedPatient)
            {
                OldPatient = oldPatient;
                NewPatient = updatedPatient;
            }

            public IPatientModel OldPatient { get; set; }
            public IPatientModel NewPatient { get; set; }
        }
    }
}
