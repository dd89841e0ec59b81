/*
 * Saves the current media session for the current patient, either silently or after asking the
 * user for a title. TrySaveCurrentSession reads both from their managers and checks the
 * persistence gateway for an existing non-anonymous record of the session. It then either saves
 * straight away or shows the save dialog and saves only on confirmation. After a save it raises
 * CurrentSessionSaved and asks WPF to re-query command states, and a static spin lock is shared by
 * all instances.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools;
using Evvovik.Business.MediaWorkspaceNavigation.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;

namespace Evvovik.Business.MediaWorkspaceNavigation
{
    public class MediaWorkspaceNavigationModel : IMediaWorkspaceNavigationModel
    {
        private readonly IMediaSessionManager _mediaSessionManager;
        private readonly IPatientManager _patientManager;
        private readonly ISaveSessionInteractionHandler _saveSessionInteractionHandler;
        private readonly IMediaSessionPersistenceGateway _mediaSessionPersistenceGateway;
        /// <summary>
        /// Owner tracking is on, so a second TryEnter from the thread that already holds the lock
        /// throws instead of deadlocking; the catch below turns that re-entrant call into a no-op.
        /// </summary>
        private static SpinLock locker = new SpinLock(true);

        #region Events

        /// <summary>
        /// Starts with an empty delegate so raising it needs no null check when nobody has
        /// subscribed.
        /// </summary>
        public event Action CurrentSessionSaved = delegate { };

        #endregion

        public MediaWorkspaceNavigationModel(IMediaSessionManager mediaSessionManager, IPatientManager patientManager, ISaveSessionInteractionHandler saveSessionInteractionHandler, IMediaSessionPersistenceGateway mediaSessionPersistenceGateway)
        {
            _mediaSessionManager = mediaSessionManager;
            _patientManager = patientManager;
            _saveSessionInteractionHandler = saveSessionInteractionHandler;
            _mediaSessionPersistenceGateway = mediaSessionPersistenceGateway;
        }

        public void TrySaveCurrentSession(bool askOnlyIfNotExists)
        {
            var obtainedLock = false;
            try
            {
                locker.TryEnter(ref obtainedLock);
            }
            catch (Exception)
            {
                return;
            }

            try
            {
            var session = _mediaSessionManager.CurrentMediaSession;
            var patient = _patientManager.CurrentPatientModel;

            // With askOnlyIfNotExists true and the session already stored as non-anonymous for
            // this patient, it is overwritten under its current title with no dialog; otherwise
            // the user is asked.
            if (askOnlyIfNotExists &&
                _mediaSessionPersistenceGateway.GetSessionsForPatient(patient.Guid, false).Any(
                    s => !s.IsAnonymousSession && s.Guid.Equals(session.Guid)))
            {
                _mediaSessionPersistenceGateway.SaveSessionAs(session, patient, session.Title, true);
                CurrentSessionSaved();
                // Makes WPF re-evaluate CanExecute on commands so their enabled state reflects the
                // save.
                CommandManager.InvalidateRequerySuggested();
                return;
            }

            var title = session.Title;
            // A session with no title gets the resource session title plus the current long time
            // in brackets as the dialog's suggested name.
            if (string.IsNullOrEmpty(title))
                title = Evvovik.MediaWorkspaceNavigation.Resources.Properties.Resources.Title_Session + " [" + DateTime.Now.ToLongTimeString() + "]";
           
            var result = _saveSessionInteractionHandler.AskForSave(DialogMode.WorkspaceClose, patient.Guid, title);

            // A null result or a declined request ends the call without saving or raising the
            // event.
            if (result != null && result.SaveRequest)
            {
                _mediaSessionPersistenceGateway.SaveSessionAs(session, patient, result.Title, true);
                CurrentSessionSaved();
                CommandManager.InvalidateRequerySuggested();
            }
            }
            finally
            {
                // Exit only when this call took the lock, since an owner-tracking SpinLock throws
                // when a thread exits a lock it does not hold.
                if (obtainedLock)
                    locker.Exit();
            }
        }
    }
}
