/*
 * Selection strategy that ignores the offered media and returns the workspace it was built with,
 * which is null if null was given.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection
{
	public class FixedMediaWorkspaceSelection : IMediaWorkspaceSelectionStrategy
	{
		private readonly IMediaWorkspaceBase _workspace;

		public FixedMediaWorkspaceSelection(IMediaWorkspaceBase workspace)
		{
			_workspace = workspace;
		}

        public IMediaWorkspaceBase SelectWorkspace(IEnumerable<IMediaSummaryContainer> media)
        {
	        return _workspace;
        }
	}
}
