using System;

namespace Evvovik.Business.MediaWorkspaceNavigation.Contracts
{
    /// <summary>
    /// Model of the workspace navigation: saves the current media session and tells when it has been saved.
    /// </summary>
    public interface IMediaWorkspaceNavigationModel
    {
        event Action CurrentSessionSaved;

        /// <summary>
        /// Saves the current session; with <paramref name="askOnlyIfNotExists"/> set, a session already stored for
        /// the patient is saved again without asking for a title.
        /// </summary>
        void TrySaveCurrentSession(bool askOnlyIfNotExists);
    }
}
