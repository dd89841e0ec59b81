/*
 * Connects the session manager to the event aggregator. The constructor subscribes five handlers
 * and Dispose unsubscribes them, and each handler reacts to an outside event by closing the
 * current session, releasing cached media or updating a title. Application exit and a patient
 * registration change both end the current session through CloseCurrentMediaSession. A title
 * change from another station is applied only when it targets the session open here.
 */
using System;
using VelnoLin.Business.PatientManagement.Contracts.Events;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Events.SessionEvents;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using static VelnoLin.Business.MediaManagement.Contracts.Events.MediaFrameEvents;
using MediaSessionTitleChangedEvent = VelnoLin.Business.MediaManagement.Contracts.Events.SessionEvents.SessionEvents.MediaSessionTitleChangedEvent;

namespace VelnoLin.Business.MediaManagement.MediaSession
{
    public sealed partial class MediaSessionManager
    {
        /// <summary>
        /// Called once from the constructor. Every Subscribe here needs a matching Unsubscribe in
        /// DeregisterFromEvents, which Dispose(true) runs.
        /// </summary>
        private void RegisterAtEvents()
        {
            _eventAggregator.GetEvent<VelnoLin.Tools.Extensions.Modularity.ApplicationEvents.ApplicationExit>()
                            .Subscribe(OnApplicationExitEvent);

            _eventAggregator.GetEvent<PatientRegistrationChangedEvent>()
                            .Subscribe(OnPatientRegistrationEvent);

            _eventAggregator.GetEvent<ViewsetReadyToBeRemovedEvent>()
                            .Subscribe(OnViewsetReadyToBeRemoved);

            _eventAggregator.GetEvent<MediaFrameClosedEvent>()
                            .Subscribe(OnMediaFrameClosed);

            _eventAggregator.GetEvent<MediaSessionTitleChangedEvent>()
                            .Subscribe(OnMediaSessionTitleChanged);
        }

        /// <summary>
        /// Must remove exactly the handlers that RegisterAtEvents added, so that Dispose stops all
        /// five.
        /// </summary>
        private void DeregisterFromEvents()
        {
            _eventAggregator.GetEvent<VelnoLin.Tools.Extensions.Modularity.ApplicationEvents.ApplicationExit>()
                            .Unsubscribe(OnApplicationExitEvent);

            _eventAggregator.GetEvent<PatientRegistrationChangedEvent>()
                            .Unsubscribe(OnPatientRegistrationEvent);

            _eventAggregator.GetEvent<ViewsetReadyToBeRemovedEvent>()
                            .Unsubscribe(OnViewsetReadyToBeRemoved);

            _eventAggregator.GetEvent<MediaFrameClosedEvent>()
                            .Unsubscribe(OnMediaFrameClosed);

            _eventAggregator.GetEvent<MediaSessionTitleChangedEvent>()
                            .Unsubscribe(OnMediaSessionTitleChanged);
        }

        /// <summary>
        /// Errors from closing are logged and swallowed, so a failing close does not escape the
        /// exit event. The string payload is not read.
        /// </summary>
        private void OnApplicationExitEvent(string obj)
        {
            try
            {
                CloseCurrentMediaSession();
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Unlike the exit handler, this handler does not catch exceptions from closing the
        /// session.
        /// </summary>
        private void OnPatientRegistrationEvent(PatientRegistrationChangedEventArgs args)
        {
            CloseCurrentMediaSession();
        }

        /// <summary>
        /// Gives a factory-created session the stored session's Guid before it is restored. It
        /// throws FenterixInvalidArgumentException when the object does not implement
        /// ISessionPersistenceAware, and a null session also lands in that branch.
        /// </summary>
        private static void OverrideGuid(object session, Guid newGuid)
        {
            if(session is ISessionPersistenceAware persistenceAwareSession)
                persistenceAwareSession.UpdateGuid(newGuid);
            else
                throw new FenterixInvalidArgumentException($"Trying to override guid of a session that is not {nameof(ISessionPersistenceAware)}.");
        }

        private void OnMediaSessionTitleChanged(SessionTitleChangedArgs titleChangedArgs)
        {
            // Events whose SendingStationName equals this machine's name are skipped, so only
            // renames made on other stations are applied here.
            if (titleChangedArgs is null || Environment.MachineName.Equals(titleChangedArgs.SendingStationName))
                return;

            // The field is copied once, so the null check, the Guid comparison and the update all
            // use the same session even if another thread swaps the field. This read does not take
            // _currentMediaSessionLock.
            IMediaSessionModelInternal currentSession = _currentMediaSession;
            // A rename of any session other than the one currently open here is ignored.
            if (currentSession is null || !titleChangedArgs.SessionGuid.Equals(currentSession.Guid))
                return;

            currentSession.UpdateTitle(titleChangedArgs.NewSessionTitle);
        }
    }
}
