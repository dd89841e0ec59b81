/*
 * The widest service bundle, passed to workspace view factories and lifecycle callbacks. It adds
 * host control, media attaching, phase-bar layout, volume-info syncing and navigation to the
 * services the other contexts share.
 */
using Evvovik.Api.Planning.V3.Runtime.Media;
using Evvovik.Api.Planning.V3.Runtime.Other;
using Evvovik.Api.Planning.V3.Runtime.QueryService;
using Evvovik.Api.Planning.V3.Runtime.Settings;
using Evvovik.Api.Planning.V3.Runtime.Workspace;

namespace Evvovik.Api.Planning.V3.Runtime.AggregationContexts {
  public interface IWorkspaceContext {
    IWorkspaceHostStub WorkspaceHostStub { get; }
    IMediaAttacher MediaAttacher { get; }
    IQueryService QueryService { get; }
    IPhaseBarLayoutHelper PhaseBarLayoutHelper { get; }
    IMediaFactory MediaFactory { get; }
    IStorageService StorageService { get; }
    IVolumeInfoSyncService VolumeInfoSyncService { get; }
    ISettingsService SettingsService { get; }
    IUserInputController UserInputController { get; }
    INavigationController NavigationController { get; }
  }
}
