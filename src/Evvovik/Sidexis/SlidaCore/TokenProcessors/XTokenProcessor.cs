/*
 * Handles X tokens in a fixed order. First it shows the order on the home screen if it was already
 * processed, then it updates the existing patient from the token. After that it finds or creates
 * the order for that patient and processes it as an X-ray order. An empty patient id stops the
 * sequence after the patient update.
 */
using System;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts;
using Evvovik.Sidexis.SlidaCore.Tokens;

namespace Evvovik.Sidexis.SlidaCore.TokenProcessors
{
    public class XTokenProcessor : TokenProcessorBase<XToken>
    {
        private readonly TokenProcessingContext _processingContext;

        public XTokenProcessor(TokenProcessingContext processingContext)
        {
            if (processingContext == null)
            {
                throw new ArgumentNullException("processingContext");
            }
            _processingContext = processingContext;
        }

        /// <summary>
        /// Any exception is logged and passed on, so the base records the token as failed; one bad
        /// token still never stops the rest of the batch.
        /// </summary>
        protected override void Process(XToken token)
        {
            if (token == null)
            {
                throw new ArgumentNullException("token");
            }

            try
            {
                long orderNumber;

                // The TryParse result is not checked; an empty or non-numeric order number leaves
                // orderNumber at 0, and that 0 is still passed on.
                long.TryParse(token.OrderNumber, out orderNumber);
                _processingContext.Order.ShowOrderInHomeScreenIfAlreadyProcessed(orderNumber);

                var patientId = _processingContext.Patient.UpdateExistingPatientByXtoken(token);
                // Guid.Empty ends processing here, so no order is looked up, created or processed.
                if (patientId == Guid.Empty)
                {
                    return;
                }

                var orderId = _processingContext.Order.FindOrCreateOrderByXtoken(patientId, token);
                _processingContext.Order.ProcessXRayOrder(orderId, token);
            }
            catch (Exception exception)
            {
                _processingContext.Logger.LogError(string.Format("Slida XToken Parsing error: " + exception.Message));
                // A bare throw rethrows the exception with its original stack trace after it has
                // been logged.
                throw;
            }
        }
    }
}
