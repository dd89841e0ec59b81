namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection
{
    /// <summary>
    /// Sorts workspaces by the order hint that the provider registered for their type gives for the
    /// media (see <see cref="IOrderHintBasedMediaWorkspaceSorterRegistrar"/>).
    /// </summary>
    public interface IOrderHintBasedMediaWorkspaceSorter : IMediaWorkspaceSorter
    {
    }
}
