/*
 * Wraps a workspace in a selection strategy that always returns that workspace.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection
{
	public static class IMediaWorkspaceBaseExtensions
	{
		public static IMediaWorkspaceSelectionStrategy AsSelection(this IMediaWorkspaceBase workspace)
		{
			return new FixedMediaWorkspaceSelection(workspace);
		}
	}
}
