/*
 * Response data for the shared-folder step. It holds a list of folder names that stays null until
 * assigned, and SharedFolders returns the same list instance without copying it.
 */
using System.Collections.Generic;
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;

namespace VelnoLin.Business.Provisioning.TransitionSteps
{
    public class RetrieveSharedFoldersResponseData : TransitionResponseData
    {
        private List<string> _sharedFolders;

        public RetrieveSharedFoldersResponseData(TransitionRequest request) : base(request)
        {
        }

        public List<string> SharedFolders
        {
            get { return _sharedFolders; }
            set { _sharedFolders = value; }
        }
    }
}
