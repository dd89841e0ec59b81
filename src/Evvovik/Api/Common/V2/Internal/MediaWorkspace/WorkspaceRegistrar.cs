/*
 * Collects workspace type configurations, then registers each one, in a single Configure call,
 * with the order-hint sorter, the open-media control and the media workspace manager.
 * RegisterWorkspaceType only records a configuration and returns a handle for it. The real
 * registration happens in Configure, which also keeps one prototype per configuration for
 * GetPrototypeFor. So every type must be registered before Configure, and Configure may run only
 * once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Presentation.Controls.Contracts.OpenMedia;
using Evvovik.Api.Common.V2.Internal.Media;
using Evvovik.Api.Common.V2.Media;
using Evvovik.Api.Common.V2.MediaWorkspace;
using IMediaWorkspaceManager = VelnoLin.Business.MediaManagement.Contracts.MediaSession.IMediaWorkspaceManager;

namespace Evvovik.Api.Common.V2.Internal.MediaWorkspace
{
    internal class WorkspaceRegistrar : IWorkspaceRegistrar
    {
        private readonly MediaContainerFactory _mediaContainerFactory;
        private readonly IMediaWorkspaceManager _mediaWorkspaceManager;
        private readonly IOpenMediaRegistrar _openMediaRegistrar;
        private readonly Func<WorkspaceTypeConfiguration, PrototypeWorkspaceModel> _workspacePrototypeFactory;
        private readonly IOrderHintBasedMediaWorkspaceSorterRegistrar _orderHintRegistrar;
        /// <summary>
        /// Set before the loop runs, so a failure partway through still leaves the registrar marked
        /// as configured.
        /// </summary>
        private bool _isConfigured;
        /// <summary>
        /// Kept in registration order, and Configure walks the types in this order.
        /// </summary>
        private readonly List<WorkspaceTypeConfiguration> _workspaceTypes 
            = new List<WorkspaceTypeConfiguration>();
        /// <summary>
        /// Only Configure fills this, so a configuration added after Configure has no entry here.
        /// </summary>
        private readonly Dictionary<WorkspaceTypeConfiguration, PrototypeWorkspaceModel> _prototypes;

        public WorkspaceRegistrar(
            IMediaWorkspaceManager mediaWorkspaceManager, 
            IOrderHintBasedMediaWorkspaceSorterRegistrar orderHintRegistrar, 
            IOpenMediaRegistrar openMediaRegistrar, 
            Func<WorkspaceTypeConfiguration, PrototypeWorkspaceModel> workspacePrototypeFactory,
            MediaContainerFactory mediaContainerFactory)
        {
            _prototypes = new Dictionary<WorkspaceTypeConfiguration, PrototypeWorkspaceModel>();
            _mediaWorkspaceManager = mediaWorkspaceManager;
            _orderHintRegistrar = orderHintRegistrar;
            _openMediaRegistrar = openMediaRegistrar;
            _workspacePrototypeFactory = workspacePrototypeFactory;
            _mediaContainerFactory = mediaContainerFactory;
        }

        public void Configure()
        {
            if (_isConfigured)
            {
                throw new Exception("The Workspace registrar is already configured.");
            }

            _isConfigured = true;

            foreach(WorkspaceTypeConfiguration workspaceType in _workspaceTypes)
            {
                RegisterWorkspaceInOpenMedia(workspaceType);
                RegisterWorkspacePrototype(workspaceType);
            }
        }

        public PrototypeWorkspaceModel GetPrototypeFor(WorkspaceTypeConfiguration workspaceTypeConfiguration)
        {
            // The indexer throws KeyNotFoundException for a configuration that has no prototype,
            // for example one registered after Configure or looked up before Configure ran.
            return _prototypes[workspaceTypeConfiguration];
        }

        private void RegisterWorkspaceInOpenMedia(WorkspaceTypeConfiguration workspaceTypeConfiguration)
        {
            // On each call the sorter callback converts the media to API containers and lets the
            // configuration decide the order in which they open.
            _orderHintRegistrar.RegisterWorkspaceType(workspaceTypeConfiguration.LogicalTypeName, 
                media => workspaceTypeConfiguration.GetOpenInOrder(
                    media.Select(it => _mediaContainerFactory.ToApi(it)).ToList()));

            // The title fills three of the text arguments and the icon is given by resource key;
            // the category info values are fixed.
            _openMediaRegistrar.RegisterWorkspaceInOpenMediaControl(
                workspaceTypeConfiguration.LogicalTypeName,
                new VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceCategoryInfo("TODO", null, null, "TODO"),
                workspaceTypeConfiguration.Title,
                workspaceTypeConfiguration.WorkspaceIconResourceKey,
                null,
                workspaceTypeConfiguration.Title,
                workspaceTypeConfiguration.Title);
        }

        private void RegisterWorkspacePrototype(WorkspaceTypeConfiguration workspaceTypeConfiguration)
        {
            PrototypeWorkspaceModel prototypeWorkspaceModel = _workspacePrototypeFactory(workspaceTypeConfiguration);
            _mediaWorkspaceManager.RegisterPrototype(prototypeWorkspaceModel);
            // Assigning through the indexer overwrites any earlier prototype for an equal key,
            // where Add would throw.
            _prototypes[workspaceTypeConfiguration] = prototypeWorkspaceModel;
        }

        public IWorkspaceCreationHandle RegisterWorkspaceType(WorkspaceTypeConfiguration workspaceTypeConfiguration)
        {
            // Duplicates are not detected, so a configuration added twice is registered twice by
            // Configure.
            _workspaceTypes.Add(workspaceTypeConfiguration);

            return new WorkspaceCreationHandle(workspaceTypeConfiguration);
        }
    }
}
