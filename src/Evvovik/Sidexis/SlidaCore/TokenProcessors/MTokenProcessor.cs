/*
 * Handles an MToken by passing it, together with the folder that holds the configured mailbox
 * file, to the patient context, which finds or creates the patient and imports the image.
 */
using System;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessors;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProducers;
using Evvovik.Sidexis.SlidaCore.Tokens;

namespace Evvovik.Sidexis.SlidaCore.TokenProcessors
{
    public class MTokenProcessor : TokenProcessorBase<MToken>
    {
        private readonly TokenProcessingContext _processingContext;

        public MTokenProcessor(TokenProcessingContext processingContext)
        {
            if (processingContext == null)
            {
                throw new ArgumentNullException("processingContext");
            }
            _processingContext = processingContext;
        }
        protected override void Process(MToken token)
        {
            if (token == null)
            {
                throw new ArgumentNullException("token");
            }
            _processingContext.Patient.FindOrCreatePatientAndImportImage(token, GetPathToImage());
        }

        private string GetPathToImage()
        {
            string mailboxFileName = _processingContext.Configuration.GetMailboxFileName();
            // A missing or blank configured name yields an empty path rather than an exception.
            if (string.IsNullOrWhiteSpace(mailboxFileName))
            {
                return string.Empty;
            }

            // Keeps everything up to and including the last backslash: C:\mail\box.dat gives
            // C:\mail\. With no backslash idx is -1, so Substring(0, 0) returns an empty string.
            int idx = mailboxFileName.LastIndexOf("\\", StringComparison.InvariantCulture);
            return mailboxFileName.Substring(0, idx + 1);
        }
    }
}
