/*
 * Lets a workspace ask its host to close it through a single Close call.
 */
namespace Evvovik.Api.Planning.V3.Runtime.Workspace {
  public interface IWorkspaceHostStub {
    void Close();

  }
}
