/*
 * Outcome of restoring a workspace: an overall success flag plus the issues found. The issues are
 * copied into a private list, so later changes to the source don't show, and a null sequence
 * throws.
 */
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence
{
    public class WorkspaceRestorationResult
	{
        private readonly List<WorkspaceRestorationIssue> _issues;
		private readonly bool _overallSuccess;

		public WorkspaceRestorationResult(bool success, IEnumerable<WorkspaceRestorationIssue> issues)
		{
            _overallSuccess = success;
            _issues = issues.ToList();
		}

        public bool OverallSuccess => _overallSuccess;
		public IReadOnlyCollection<WorkspaceRestorationIssue> Issues => _issues;
	}
}
