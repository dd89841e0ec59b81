/*
 * Holds the newly registered and the previous patient as plain models; the constructor takes
 * current first, then previous.
 */
namespace VelnoLin.Business.PatientManagement.Contracts.Events
{
    public class PatientRegistrationChangedEventArgs
    {
        public IPatientModel Current { get; }

        public IPatientModel Previous { get; }

        public PatientRegistrationChangedEventArgs(IPatientModel current, IPatientModel previous)
        {
            Current = current;
            Previous = previous;
        }
    }
}
