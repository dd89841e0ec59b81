/*
 * Contract that registers a workspace configuration paired with a phase configuration in a single
 * call.
 */
namespace Evvovik.Api.Planning.V3.Configuration {
  public interface IWorkspaceAndPhaseRegistrar {
    void Configure(PhaseConfiguration phaseConfiguration, WorkspaceConfiguration workspaceConfiguration);
  }
}
