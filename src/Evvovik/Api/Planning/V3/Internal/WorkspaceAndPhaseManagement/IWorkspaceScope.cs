/*
 * Internal view of one workspace registration: its configuration, whether an instance is open, and
 * the wrapped model for that instance.
 */
using Evvovik.Api.Planning.V3.Configuration;
using Evvovik.Api.Planning.V3.Runtime.AggregationContexts;

namespace Evvovik.Api.Planning.V3.Internal.WorkspaceAndPhaseManagement {
  internal interface IWorkspaceScope {
    bool IsWorkspaceInstanceOpen { get; }
    WrappingWorkspaceModel WorkspaceInstance { get; }
    WorkspaceConfiguration WorkspaceConfiguration { get; }
  }
}
