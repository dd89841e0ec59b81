/*
 * Handles an S token by updating the patient from its id data and then running the
 * patient-selection workflow step with the id that this update returns. The update must come
 * first, because it supplies that id.
 */
using System;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts;
using Evvovik.Sidexis.SlidaCore.Tokens;

namespace Evvovik.Sidexis.SlidaCore.TokenProcessors
{
    public class STokenProcessor : TokenProcessorBase<SToken>
    {
        private readonly TokenProcessingContext _processingContext;

        public STokenProcessor(TokenProcessingContext processingContext)
        {
            if (processingContext == null)
            {
                throw new ArgumentNullException("processingContext");
            }
            _processingContext = processingContext;
        }

        protected override void Process(SToken adressedToken)
        {
            if (adressedToken == null)
            {
                throw new ArgumentNullException("adressedToken");
            }

            var patientId = _processingContext.Patient.UpdatePatient(adressedToken.IdData);

            _processingContext.Workflow.PerformWorkflowStepPatientSelection(patientId);
        }
    }
}
