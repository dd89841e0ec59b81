/*
 * Answers, for one workspace configuration, whether media can be added and what adding it would
 * cost in memory, and hands out at most one open workspace at a time. Add checks pass the
 * configuration a query service taken from one of two factories, chosen by whether the media
 * arrives as frames in an add context or as summaries. GetInstance opens a child scope of the
 * container and resolves the workspace from it. Closing that workspace triggers a callback that
 * disposes the scope and clears both fields, so the next GetInstance builds a fresh one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Mixins;
using Evvovik.Api.Planning.V3.Configuration;
using Evvovik.Api.Planning.V3.Internal.Framework;
using Evvovik.Api.Planning.V3.Runtime.QueryService;

namespace Evvovik.Api.Planning.V3.Internal.WorkspaceAndPhaseManagement
{
    /// <summary>
    /// Implementations of <see cref="IMediaWorkspacePrototype"/> which exist for each configured workspace type
    /// and serve as a singleton which creates workspace instances when requested.
    /// </summary>
    /// <remarks>
    /// A pattern similar to the Prototype Design Pattern is used.
    /// </remarks>
    internal class PrototypeWorkspaceModel : IMediaWorkspacePrototype, IWorkspaceScope
    {
        /// <summary>
        /// Parent container from which each workspace instance's own scope begins.
        /// </summary>
        private readonly IFenterixContainer _container;
        private readonly WorkspaceConfiguration _workspaceConfiguration;
        /// <summary>
        /// The service factories are invoked on each call rather than resolved once when the
        /// prototype is built.
        /// </summary>
        private readonly Func<IQueryService> _queryServiceFactory;
        private readonly Func<MemCostCalculator> _calcAddMemCostHelperFactory;
        private readonly Func<IQueryServiceWithLegacyData> _queryServiceFactoryWithLegacyData;

        /// <summary>
        /// Scope that owns the current WorkspaceInstance; it is set and cleared together with that
        /// property, so both are null or both are non-null.
        /// </summary>
        private IFenterixContainer _currentScope;

        public PrototypeWorkspaceModel(IFenterixContainer container, Func<IQueryService> queryServiceFactory,
            Func<MemCostCalculator> calcAddMemCostHelperFactory,
            Func<IQueryServiceWithLegacyData> queryServiceFactoryWithLegacyData,
            WorkspaceConfiguration workspaceConfiguration)
        {
            _container = container;
            _workspaceConfiguration = workspaceConfiguration;
            _queryServiceFactory = queryServiceFactory;
            _calcAddMemCostHelperFactory = calcAddMemCostHelperFactory;
            _queryServiceFactoryWithLegacyData = queryServiceFactoryWithLegacyData;
            LogicalTypeName = workspaceConfiguration.LogicalTypeName;
            LogicalCategoryName = workspaceConfiguration.LogicalCategoryName;

            MixinContainer = new MixinContainer(this);
        }

        #region IMediaWorkspacePrototype members

        public event PropertyChangedEventHandler PropertyChanged;

        public string LogicalTypeName { get; private set; }
        public string LogicalCategoryName { get; private set; }
        public MixinContainer MixinContainer { get; private set; }

        public bool IsWorkspaceInstanceOpen => WorkspaceInstance != null;

        public WrappingWorkspaceModel WorkspaceInstance { get; private set; }

        public WorkspaceConfiguration WorkspaceConfiguration => _workspaceConfiguration;

        /// <summary>
        /// Frame-based check: it uses the legacy-data query service and passes the context's source
        /// workspace to ToMediaInfo.
        /// </summary>
        public bool CanAdd(AddFramesContext addFramesContext)
        {
            return _workspaceConfiguration.CanAddMedia(_queryServiceFactoryWithLegacyData(),
                addFramesContext.Frames.ToMediaInfo(addFramesContext.TryGetSourceWorkspace()));
        }

        /// <summary>
        /// Summary-based check: it uses the standard query service, with no source workspace.
        /// </summary>
        public bool CanAdd(IEnumerable<IMediaSummaryContainer> media)
        {
            return _workspaceConfiguration.CanAddMedia(_queryServiceFactory(), media.ToMediaInfo());
        }

        public IEnumerable<VelnoLin.Tools.Extensions.Memory.MemCostToken> CalcAddMemCost(IEnumerable<IMediaSummaryContainer> media)
        {
            // The media sequence is materialized with ToList before the calculator receives it.
            return _calcAddMemCostHelperFactory().CalcMemCost(_workspaceConfiguration, media.ToList());
        }

        public IMediaWorkspaceModelInternal GetInstance()
        {
            // Lazy creation: repeated calls return the same instance until it is closed.
            if (WorkspaceInstance == null)
            {
                // A separate scope lets everything resolved for this instance be released together
                // when it closes.
                _currentScope = _container.BeginScope();
                WorkspaceInstance = _currentScope.Resolve<WrappingWorkspaceModel>();
                // Wiring the callback lets closing the instance return the prototype to its empty
                // state.
                WorkspaceInstance.OnWorkspaceClosed = OnWorkspaceInstanceClosed;
            }

            return WorkspaceInstance;
        }

        #endregion IMediaWorkspacePrototype members

        private void OnWorkspaceInstanceClosed(WrappingWorkspaceModel closedWorkspace)
        {
            // Rejects a close notification from any workspace other than the one currently held.
            if (closedWorkspace != WorkspaceInstance)
            {
                throw new Exception("Inconsistency detected: ClosedWorkspace is not the WorkspaceInstance.");
            }

            if (_currentScope == null)
            {
                throw new Exception("Inconsistency detected: _currentScope is null.");
            }

            // The scope is disposed first, and then both references are cleared so the next
            // GetInstance starts a new scope.
            _currentScope.Dispose();
            WorkspaceInstance = null;
            _currentScope = null;
        }
    }
}
