/*
 * Handles U tokens by passing each token to the context's patient component, which updates an
 * existing patient from it. A null context or a null token raises ArgumentNullException.
 */
using System;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts;
using Evvovik.Sidexis.SlidaCore.Tokens;

namespace Evvovik.Sidexis.SlidaCore.TokenProcessors
{
    public class UTokenProcessor : TokenProcessorBase<UToken>
    {
        private readonly TokenProcessingContext _processingContext;

        public UTokenProcessor(TokenProcessingContext processingContext)
        {
            if (processingContext == null)
            {
                throw new ArgumentNullException("processingContext");
            }
            _processingContext = processingContext;
        }

        protected override void Process(UToken token)
        {
            if (token == null)
            {
                throw new ArgumentNullException("token");
            }

            _processingContext.Patient.UpdateExistingPatientByUToken(token);
        }
    }
}
