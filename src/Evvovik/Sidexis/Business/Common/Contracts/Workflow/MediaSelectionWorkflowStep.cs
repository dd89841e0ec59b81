/*
 * Offers media selection as a workflow step that needs a current patient before it can be
 * performed. Showing the selection and reading the selected media both go through a context from
 * the factory, fetched anew on each use. The `Void` overloads forward to the parameterless ones.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.PatientManagement.Contracts;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public class MediaSelectionWorkflowStep : IWorkflowStep<Void>
    {
        private readonly Func<IMediaSelectionWorkflowStepContext> _context;
        private readonly IPatientManager _patientManager;


        public MediaSelectionWorkflowStep(Func<IMediaSelectionWorkflowStepContext> context, IPatientManager patientManager)
        {
            _patientManager = patientManager;
            _context = context;
        }

        /// <summary>
        /// Read from the context on each access, so it reflects the selection at the moment it is
        /// read.
        /// </summary>
        public IEnumerable<IMediaSummaryContainer> SelectedMedia
        {
            get { return _context().SelectedMedia; }
        }

        public bool CanTerminate()
        {
            return true;
        }

        public bool CanPerform()
        {
            return _patientManager.CurrentPatientModel != null;
        }

        public void Perform(Void input) { Perform(); }

        public void OnTerminated()
        {
        }

        public void Perform()
        {
            _context().ShowMediaSelection();
        }

        public bool CanPerform(Void input){return CanPerform();}
    }
}
