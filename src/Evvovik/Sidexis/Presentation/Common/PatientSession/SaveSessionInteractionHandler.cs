/*
 * Asks the user in a modal dialog whether to save the patient's media session and under which
 * title, and turns the answer into an InteractionResult. Titles are checked against the patient's
 * sessions from the persistence gateway, both a snapshot loaded before the dialog opens and a
 * fresh query on each check. The Yes and No callbacks close the dialog and set the result that
 * AskForSave returns after Show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Common.Resources.Properties;
using VelnoLin.Shell.Contracts.Dialog;

namespace Evvovik.Sidexis.Presentation.Common.PatientSession
{
    public class SaveSessionInteractionHandler : ISaveSessionInteractionHandler
    {
        #region Constructors

        public SaveSessionInteractionHandler(IDialogService dialogService, IMediaSessionPersistenceGateway mediaSessionPersistenceGateway)
        {
            _dialogService = dialogService;
            _mediaSessionPersistenceGateway = mediaSessionPersistenceGateway;
        }

        #endregion

        #region ISaveSessionInteractionHandler Members

        public InteractionResult AskForSave(DialogMode mode, Guid patientGuid, string originalTitle = null)
        {
            InteractionResult retVal = null;

            // Returns true when no existing session's trimmed title equals the trimmed given
            // title. A null session title counts as empty, and an empty session list gives true.
            Func<string, IReadOnlyCollection<MediaSessionSummary>, bool> sessionWithTitleAlreadyExists = (title, sessions) => sessions.All(it => (it.Title ?? string.Empty).Trim() != title.Trim());

            var cachedSessions = _mediaSessionPersistenceGateway.GetSessionsForPatient(patientGuid, false);
            var questionViewModel = new SaveSessionUserDialog(mode, originalTitle,
                title => sessionWithTitleAlreadyExists(title, cachedSessions),
                title => sessionWithTitleAlreadyExists(title, _mediaSessionPersistenceGateway.GetSessionsForPatient(patientGuid, false)));

            var dlg = _dialogService.CreateModalDialog(questionViewModel, Resources.SaveSessionHeadline);

            // Both callbacks are registered before Show, so they are in place when the user
            // answers.
            questionViewModel.Yes(result =>
            {
                dlg.Close();
                retVal = new InteractionResult(true, result.Title);
            });

            questionViewModel.No(() =>
            {
                dlg.Close();
                retVal = new InteractionResult(false, null);
            });

            dlg.Show();
            // retVal is set only by the Yes or No callback; if neither has run when Show returns,
            // the result is null.
            return retVal;
        }

        #endregion

        #region Fields

        private readonly IDialogService _dialogService;
        private readonly IMediaSessionPersistenceGateway _mediaSessionPersistenceGateway;

        #endregion
    }
}
