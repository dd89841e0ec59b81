/*
 * Handles an IToken by first saving its diagnosis, if present, as findings for the named doctor on
 * the token's image, then showing that image through the workflow if the media store knows it.
 * Both steps key on the token's ImageNumber.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessors;
using Evvovik.Sidexis.SlidaCore.Tokens;

namespace Evvovik.Sidexis.SlidaCore.TokenProcessors
{
    public class ITokenProcessor : TokenProcessorBase<IToken>
    {
        private readonly TokenProcessingContext _processingContext;

        public ITokenProcessor(TokenProcessingContext processingContext)
        {
            if (processingContext == null)
            {
                throw new ArgumentNullException("processingContext");
            }
            _processingContext = processingContext;
        }
        protected override void Process(IToken token)
        {
            if (token == null)
            {
                throw new ArgumentNullException("token");
            }
            if (!string.IsNullOrEmpty(token.Diagnosis))
            {
                // Splits on the pipe and keeps empty entries, so "a||b" gives three findings: "a",
                // "", "b".
                string[] diagnosisList = token.Diagnosis.Split(new string[] { "|" }, StringSplitOptions.None);
                _processingContext.Media.FindOrCreateDoctorAndPersistFindingForMedia(token.PersonInCharge, diagnosisList, token.ImageNumber);
            }
            List<Guid> mediaGuidList = _processingContext.Media.GetMediaGuidList(new List<string> { token.ImageNumber });
            // A missing medium is only logged, and Process still returns normally.
            if (mediaGuidList.Any())
            {
                _processingContext.Workflow.PerformWorkflowStepDisplayMediaList(mediaGuidList);
            }
            else
            {
                _processingContext.Logger.LogError(string.Format("Medium {0} does not exist.", token.ImageNumber));
            }
        }
    }
}
