using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Controls.Contracts.OpenMedia;
using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.Api.Planning.V3.Configuration;
using Evvovik.Api.Planning.V3.Internal.Framework;
using Evvovik.Api.Planning.V3.Runtime.QueryService;

namespace Evvovik.Api.Planning.V3.Internal.WorkspaceAndPhaseManagement
{
    /// <summary>
    /// Takes the workspace that a planning module brings, with the phase it belongs to: the
    /// configuration goes into the container for the workspace prototype, the prototype into the
    /// media workspace manager, and the workspace into the open media control under its phase,
    /// ranked for a set of media by the module's callback.
    /// </summary>
    internal class WorkspaceAndPhaseRegistrar : IWorkspaceAndPhaseRegistrar
    {
        private readonly IFenterixContainer _container;
        private readonly IMediaWorkspaceManager _mediaWorkspaceManager;
        private readonly IOpenMediaRegistrar _openMediaRegistrar;
        private readonly IOrderHintBasedMediaWorkspaceSorterRegistrar _orderHintRegistrar;
        private readonly Func<IQueryService> _queryServiceFactory;

        public WorkspaceAndPhaseRegistrar(IFenterixContainer container,
            IMediaWorkspaceManager mediaWorkspaceManager,
            IOpenMediaRegistrar openMediaRegistrar,
            IOrderHintBasedMediaWorkspaceSorterRegistrar orderHintRegistrar,
            Func<IQueryService> queryServiceFactory)
        {
            _container = container;
            _mediaWorkspaceManager = mediaWorkspaceManager;
            _openMediaRegistrar = openMediaRegistrar;
            _orderHintRegistrar = orderHintRegistrar;
            _queryServiceFactory = queryServiceFactory;
        }

        public void Configure(PhaseConfiguration phaseConfiguration, WorkspaceConfiguration workspaceConfiguration)
        {
            Assertion.NotNull(phaseConfiguration, () => phaseConfiguration);
            Assertion.NotNull(workspaceConfiguration, () => workspaceConfiguration);

            // The prototype is a singleton that takes the configuration from the container.
            _container.RegisterSingletonInstance(workspaceConfiguration);
            _mediaWorkspaceManager.RegisterPrototype(_container.Resolve<PrototypeWorkspaceModel>());

            _openMediaRegistrar.RegisterWorkspaceInOpenMediaControl(
                workspaceConfiguration.LogicalTypeName,
                new WorkspaceCategoryInfo(phaseConfiguration.PhaseDisplayName, phaseConfiguration.PhaseIconResourceKey, null, phaseConfiguration.PhaseKey),
                workspaceConfiguration.Title,
                workspaceConfiguration.WorkspaceIconResourceKey,
                null);

            if (workspaceConfiguration.GetOpenInOrder != null)
            {
                _orderHintRegistrar.RegisterWorkspaceType(workspaceConfiguration.LogicalTypeName,
                    media => workspaceConfiguration.GetOpenInOrder(_queryServiceFactory(), media.ToMediaInfo()));
            }
        }
    }
}
