/*
 * Read-only summary of a stored media session: session and patient Guids, title, anonymity flag,
 * creation, modification and recent-list timestamps, a preview file path and one summary per
 * workspace.
 */
using System;
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence
{
    public class MediaSessionSummary
    {
        /// <summary>
        /// All values are set once here with no checks; the three timestamps are not compared with
        /// each other, and the workspace collection is stored by reference rather than copied.
        /// </summary>
        public MediaSessionSummary(Guid guid, Guid patientGuid, string title, bool isAnonymousSession, DateTime creationTimeStamp, DateTime lastModified, DateTime recentListDate, string previewFilePath, IReadOnlyCollection<MediaWorkspaceSummary> workspaces)
        {
            Guid = guid;
            RecentListDate = recentListDate;
            PatientGuid = patientGuid;
            Title = title;
            IsAnonymousSession = isAnonymousSession;
            CreationTimeStamp = creationTimeStamp;
            LastModified = lastModified;
            PreviewFilePath = previewFilePath;
            Workspaces = workspaces;
        }

        public Guid Guid { get; private set; }     
        public Guid PatientGuid { get; private set; }
        public string Title { get; private set; }
    
        public bool IsAnonymousSession { get; private set; }

        public DateTime CreationTimeStamp { get; private set; }
        public DateTime LastModified { get; private set; }
        public DateTime RecentListDate { get; private set; }
        public string PreviewFilePath { get; private set; }
        public IReadOnlyCollection<MediaWorkspaceSummary> Workspaces { get; private set; }
    }
}
