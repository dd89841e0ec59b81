/*
 * Handles A tokens by resolving a patient GUID from the token's identity data. When no patient is
 * logged in, or a media workspace is active, it persists the patient and runs the registration
 * workflow step. If registration returns true, it shows the media for the token's image number, or
 * falls back to media selection when no media GUID is found. Anything thrown here, including the
 * null check, is turned into a failed result by the base class's batch loop.
 */
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;

namespace Evvovik.Sidexis.SlidaCore.TokenProcessors
{
    using Tokens;
    using System;

    public class ATokenProcessor : TokenProcessorBase<AToken>
    {
        #region Member data

        private readonly TokenProcessingContext _context;

        #endregion

        #region Constructors

        public ATokenProcessor(TokenProcessingContext context)
        {
            context.Assert();
            _context = context;
        }

        #endregion

        #region Overrides of TokenProcessorBase

        protected override void Process(AToken token)
        { 
            if (token == null)
                throw new ArgumentNullException("token");

            // The GUID is looked up before the login and workspace check, so this call runs even
            // when nothing else happens.
            Guid pGuid = this._context.Patient.GetPatientGuid(token.IdData);

            if (!_context.Patient.IsAPatientLoggedIn() || _context.Media.IsAnyWorkspaceActive())
            {
                this._context.Patient.PersistPatientIfChanged(pGuid, token.IdData);

                if (_context.Workflow.PerformWorkflowStepPatientRegistration(pGuid))
                {
                    Guid mGuid = _context.Media.TryGetMediaGuid(token.ImageNumber);
                    // An empty GUID means the image number matched no media, and that empty GUID
                    // is passed on to media selection.
                    if (mGuid == Guid.Empty)
                    {
                        _context.Workflow.PerformWorkflowStepMediaSelection(mGuid);
                    }
                    else
                    {
                        _context.Workflow.PerformWorkflowStepDisplayMedia(mGuid);
                    }
                }
            }
        }

        #endregion
    }
}
