namespace Evvovik.Api.Common.V2.MediaWorkspace
{
  public interface IWorkspaceRegistrar
  {
    /// <summary>
    /// The returned handle creates workspaces of this type through the workspace factory once the
    /// modules are started.
    /// </summary>
    IWorkspaceCreationHandle RegisterWorkspaceType(WorkspaceTypeConfiguration workspaceTypeConfiguration);
  }

  /// <summary>
  /// Stands for a registered workspace type.
  /// </summary>
  public interface IWorkspaceCreationHandle
  {
    WorkspaceTypeConfiguration WorkspaceTypeConfiguration { get; }
  }

  public interface IWorkspaceFactory
  {
    IWorkspaceController CreateWorkspaceController(IWorkspaceCreationHandle workspaceCreationHandle);

    void CreateAndShowWorkspace(IWorkspaceCreationHandle workspaceCreationHandle);
  }

  /// <summary>
  /// Shows or closes one workspace.
  /// </summary>
  public interface IWorkspaceController
  {
    void Show();

    void Close();
  }
}
