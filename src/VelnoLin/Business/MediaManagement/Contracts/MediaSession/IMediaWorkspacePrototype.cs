namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    // Never appears on workspaces themselves
    public interface IMediaWorkspacePrototype :
        IMediaWorkspaceBase
    {
        /// <summary>
        /// Each call gives a new workspace; the prototype stays in the catalog.
        /// </summary>
        IMediaWorkspaceModelInternal GetInstance();
    }
}
