using System;
using VelnoLin.Business.PatientManagement.Contracts;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Step that shows the patient search through a context resolved anew on every call. The search
    /// can always be opened; the patient picked there is read through <see cref="SelectedPatient"/>.
    /// </summary>
    public class PatientSelectionWorkflowStep : IWorkflowStep<PatientSelectionParameter>
    {
        private readonly Func<IPatientSelectionWorkflowStepContext> _context;

        public PatientSelectionWorkflowStep(Func<IPatientSelectionWorkflowStepContext> context)
        {
            _context = context;
        }

        /// <summary>
        /// The patient selected in the search at the moment of access, or null.
        /// </summary>
        public IPatientModel SelectedPatient
        {
            get { return _context().SelectedPatient; }
        }

        public bool CanTerminate()
        {
            return true;
        }

        public bool CanPerform()
        {
            return true;
        }

        public bool CanPerform(PatientSelectionParameter input)
        {
            return CanPerform();
        }

        public void Perform()
        {
            _context().ShowPatientSelection();
        }

        public void Perform(PatientSelectionParameter input)
        {
            Perform();
        }

        public void OnTerminated()
        {
        }
    }
}
