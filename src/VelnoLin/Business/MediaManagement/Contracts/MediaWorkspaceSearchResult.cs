/*
 * Pairs a workspace with a deferred suitability check and a settable preference flag. IsSuitable
 * hands back the delegate itself, so each caller invocation re-runs the check.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

namespace VelnoLin.Business.MediaManagement.Contracts
{
	public class MediaWorkspaceSearchResult
	{
		private readonly Func<bool> _isSuitable;

		public MediaWorkspaceSearchResult(IMediaWorkspaceBase workspace, Func<bool> isSuitable)
		{
			Workspace = workspace;
			_isSuitable = isSuitable;
		}

		public IMediaWorkspaceBase Workspace { get; private set; }

		public Func<bool> IsSuitable
		{
			get { return _isSuitable; }
		}

		public bool IsPrefered { get; set; }
	}
}
