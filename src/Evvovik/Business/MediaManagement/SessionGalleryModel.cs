/*
 * Holds the current patient's media sessions in one observable collection that bound views can
 * watch. UpdateSessions empties the collection and refills it from the persistence gateway, oldest
 * first by LastModified.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools;
using Evvovik.Business.MediaManagement.Contracts;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Evvovik.Business.MediaManagement
{
    public class SessionGalleryModel : ISessionGalleryModel
    {
        public ObservableCollection<MediaSessionSummary> Sessions
        {
            get { return this._sessions; }
        }

        private IPatientManager _patientManager;
        private IMediaSessionPersistenceGateway _mediaSessionPersistenceGateway;
        /// <summary>
        /// The same instance is always exposed through Sessions, so a refresh clears and refills it
        /// rather than replacing it, and views bound to it see the Clear followed by the additions.
        /// </summary>
        private readonly ObservableCollection<MediaSessionSummary> _sessions = new ObservableCollection<MediaSessionSummary>();
        
        public SessionGalleryModel(IMediaSessionPersistenceGateway mediaSessionPersistenceGateway, IPatientManager patientManager)
        {
            this._mediaSessionPersistenceGateway = mediaSessionPersistenceGateway;
            this._patientManager = patientManager;
        }

        public void UpdateSessions()
        {
            _sessions.Clear();
            _sessions.AddRangeUnique(GetMediaSessionsForCurrentPatient());
        }

        IEnumerable<MediaSessionSummary> GetMediaSessionsForCurrentPatient()
        {
            // With no current patient the collection is left empty after a refresh.
            if (_patientManager.CurrentPatientModel == null)
                return new List<MediaSessionSummary>();

            var sessions = _mediaSessionPersistenceGateway.GetSessionsForPatient(_patientManager.CurrentPatientModel.Guid, false);
            // Ascending order by LastModified, so a session modified earlier precedes one modified
            // later.
            return sessions.OrderBy(x => x.LastModified).ToList();
        } 
    }
}
