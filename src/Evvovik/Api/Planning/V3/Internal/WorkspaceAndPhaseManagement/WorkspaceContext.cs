using Evvovik.Api.Planning.V3.Runtime.AggregationContexts;
using Evvovik.Api.Planning.V3.Runtime.Media;
using Evvovik.Api.Planning.V3.Runtime.Other;
using Evvovik.Api.Planning.V3.Runtime.QueryService;
using Evvovik.Api.Planning.V3.Runtime.Settings;
using Evvovik.Api.Planning.V3.Runtime.Workspace;

namespace Evvovik.Api.Planning.V3.Internal.WorkspaceAndPhaseManagement
{
    /// <summary>
    /// The services that a workspace of a plug-in gets, as the container of the workspace's scope resolves them:
    /// the workspace itself as host stub, its media attacher, locks and volume sync, and the shared queries,
    /// storage, settings, user input and navigation.
    /// </summary>
    internal class WorkspaceContext : IWorkspaceContext
    {
        public WorkspaceContext(IWorkspaceHostStub workspaceHostStub, IMediaAttacher mediaAttacher, IQueryService queryService,
            IPhaseBarLayoutHelper phaseBarLayoutHelper, IMediaFactory mediaFactory, IStorageService storageService,
            IVolumeInfoSyncService volumeInfoSyncService, ISettingsService settingsService, IUserInputController userInputController,
            INavigationController navigationController)
        {
            WorkspaceHostStub = workspaceHostStub;
            MediaAttacher = mediaAttacher;
            QueryService = queryService;
            PhaseBarLayoutHelper = phaseBarLayoutHelper;
            MediaFactory = mediaFactory;
            StorageService = storageService;
            VolumeInfoSyncService = volumeInfoSyncService;
            SettingsService = settingsService;
            UserInputController = userInputController;
            NavigationController = navigationController;
        }

        public IWorkspaceHostStub WorkspaceHostStub { get; private set; }

        public IMediaAttacher MediaAttacher { get; private set; }

        public IQueryService QueryService { get; private set; }

        public IPhaseBarLayoutHelper PhaseBarLayoutHelper { get; private set; }

        public IMediaFactory MediaFactory { get; private set; }

        public IStorageService StorageService { get; private set; }

        public IVolumeInfoSyncService VolumeInfoSyncService { get; private set; }

        public ISettingsService SettingsService { get; private set; }

        public IUserInputController UserInputController { get; private set; }

        public INavigationController NavigationController { get; private set; }
    }
}
