/*
 * Event data that gives listeners the patient-list selection action to apply after a collection
 * reset.
 */
using System;

namespace VelnoLin.Presentation.PatientManagement
{
    public class AfterCollectionResetEventArgs : EventArgs
    {
        public AfterCollectionResetEventArgs(EnumPatientListSelectionAction patientListSelectionAction)
        {
            PatientListSelectionAction = patientListSelectionAction;
        }
        /// <summary>
        /// Set only by the constructor, so handlers can read it but not change it.
        /// </summary>
        public EnumPatientListSelectionAction PatientListSelectionAction { get; private set; }
    }
}
