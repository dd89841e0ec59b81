/*
 * Wraps an externally configured view as a media workspace. A WorkspaceConfiguration supplies the
 * content view, the media checks and additions, and the lifecycle and persistence callbacks, and
 * this model adapts them to the media session, the layout manager and the workflow. The
 * constructor builds the content view on the UI thread and subscribes to media lock and
 * workspace-changed events, and Show registers a lazily created layout view around that content.
 * Activation and deactivation follow WorkspaceChangedEvent and drive the toolbox and the
 * PlanAndTreat workflow step. Close removes the workspace from the current session and moves the
 * workflow on, and OnClosing undoes the registrations and notifies the configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.MediaBase.Memory;
using VelnoLin.Business.MediaManagement.MediaSession;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Shell.Contracts.Layout;
using static VelnoLin.Shell.Contracts.Layout.LayoutEvents;
using VelnoLin.Tools;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.TypeMapping;
using Evvovik.Api.Planning.V3.Configuration;
using Evvovik.Api.Planning.V3.Internal.Framework;
using Evvovik.Api.Planning.V3.Internal.MediaManagement;
using Evvovik.Api.Planning.V3.Runtime.AggregationContexts;
using Evvovik.Api.Planning.V3.Runtime.QueryService;
using Evvovik.Api.Planning.V3.Runtime.Workspace;
using Evvovik.Api.Planning.V3.Runtime.Media;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Api.Planning.V3.Internal.WorkspaceAndPhaseManagement
{
    internal class WrappingWorkspaceModel : MediaWorkspaceBase, IMediaWorkspacePrototype, IWorkspaceHostStub, IExportableMediaWorkspace
    {
        /// <summary>
        /// Registers the version 1 persistence maps defined in DefineMapV1.
        /// </summary>
        [MapperInitialization]
        private static void InitializeMapper()
        {
            DefineMapV1();
        }

        private readonly ILayoutManager _layoutManager;
        private readonly IUIDispatcherContext _uiDispatcherContext;
        private readonly IWorkspaceContext _workspaceContext;
        private readonly WorkspaceConfiguration _workspaceConfiguration;
        /// <summary>
        /// A new calculator is taken from this factory on every CalcAddMemCost call.
        /// </summary>
        private readonly Func<MemCostCalculator> _calcAddMemCostHelperFactory;
        private readonly IPatientClosable _patientClosable;
        private readonly UIElement _workspaceView;
        /// <summary>
        /// Created on first access, by Show or OnWorkspaceChanged, so no layout view exists until
        /// one of them needs it.
        /// </summary>
        private readonly Lazy<LayoutableView> _lazyView;
        private readonly UIElement _toolbarView;
        /// <summary>
        /// Stays null when the configuration has no toolbox, and TryActivateToolbox and
        /// TryDeactivateToolbox check for that.
        /// </summary>
        private readonly Lazy<LayoutableView> _lazyToolboxView;
        private readonly Func<IQueryService> _queryServiceFactory;
        private readonly Func<IQueryServiceWithLegacyData> _queryServiceFactoryWithLegacyData;
        private readonly IMediaFactory _mediaFactory;
        private readonly IWorkflowManager _workflowManager;
        private readonly VelnoLin.Business.MediaManagement.Contracts.MediaSession.IMediaSessionManager _mediaSessionManager;
        private readonly WorkspaceChangedEvent _workspaceChangedEvent;
        private readonly VelnoLin.Tools.Extensions.Logging.Contracts.ILogger _logger;
        private readonly IDisposable _helpHandle;

        /// <summary>
        /// Shared counter across all instances, incremented with Interlocked so that concurrent
        /// constructions still get distinct numbers.
        /// </summary>
        private static int _globalInstanceCount;
        /// <summary>
        /// Used only to tag log messages, so interleaved logs from several workspaces can be told
        /// apart.
        /// </summary>
        private readonly int _instanceCount;

        /// <summary>
        /// Holds the configuration's saved bytes. OnBeforeToDto fills it, the mapper in DefineMapV1
        /// writes it out and reads it back, and OnAfterToDto clears it again.
        /// </summary>
        private WorkspacePersistenceDto _workspacePersistenceDto;

        /// <summary>
        /// True while this workspace's layout view is the current one, so each activation and
        /// deactivation callback fires once per transition.
        /// </summary>
        private bool _isActive;
        /// <summary>
        /// Set at the start of OnClosing, so that workspace-changed events arriving afterwards are
        /// logged and ignored.
        /// </summary>
        private bool _isClosed;
        /// <summary>
        /// True only inside DoAdd; Close refuses to run while it is set.
        /// </summary>
        private bool _isAddingMedia;

        public WrappingWorkspaceModel(MediaWorkspaceBaseDIArgs baseDiArgs,
            IFenterixEventAggregator eventAggregator,
            ILayoutManager layoutManager,
            IUIDispatcherContext uiDispatcherContext,
            Func<IQueryService> queryServiceFactory,
            Func<IQueryServiceWithLegacyData> queryServiceFactoryWithLegacyData,
            Internal.MediaManagement.IMediaFactoryWithLocks mediaFactory,
            IWorkflowManager workflowManager,
            IHelpManager helpManager,
            IWorkspaceContext workspaceContext,
            WorkspaceConfiguration workspaceConfiguration,
            MediaLockHelper mediaLockHelper,
            Func<MemCostCalculator> calcAddMemCostHelperFactory,
            IPatientClosable patientClosable,
            VelnoLin.Tools.Extensions.Logging.Contracts.ILoggerService loggerService)
            : base(baseDiArgs, workspaceConfiguration.LogicalTypeName, workspaceConfiguration.LogicalCategoryName, workspaceConfiguration.Title)
        {
            _layoutManager = layoutManager;
            _uiDispatcherContext = uiDispatcherContext;
            _workspaceContext = workspaceContext;
            _workspaceConfiguration = workspaceConfiguration;
            _calcAddMemCostHelperFactory = calcAddMemCostHelperFactory;
            _patientClosable = patientClosable;
            _queryServiceFactory = queryServiceFactory;
            _queryServiceFactoryWithLegacyData = queryServiceFactoryWithLegacyData;
            _mediaFactory = mediaFactory;
            _workflowManager = workflowManager;
            _mediaSessionManager = baseDiArgs.MediaSessionManager;
            _logger = loggerService.GetLogger(GetType());
            // Example: if two workspaces are constructed at the same time, one gets 1 and the
            // other gets 2, whichever order the increments land in.
            _instanceCount = Interlocked.Increment(ref _globalInstanceCount);
            _logger.Debug("Instance created: " + _instanceCount);

            // The view must be created on the UI thread, so it is built inside the dispatcher call
            // and copied out through this local before being stored in the readonly field.
            UIElement workspaceView = null;
            uiDispatcherContext.Invoke(() =>
            {
                workspaceView = _workspaceConfiguration.ViewFactory.Invoke(workspaceContext);
            });
            _workspaceView = workspaceView;

            // The same random GUID string is given to the layout view and to the help
            // registration, which ties the help lookup to this workspace's view.
            string linkBetweenViewAndHelp = Guid.NewGuid().ToString("D");

            _lazyView = new Lazy<LayoutableView>(() => _layoutManager.CreateLayoutableView<WrappingWorkspaceView, WrappingWorkspaceViewModel, WrappingWorkspaceModel>(ContextCategory.Workspace, this, linkBetweenViewAndHelp));
            // The callback runs each time help is requested, so the configuration can return a
            // help file that depends on the view's current state.
            _helpHandle = helpManager.RegisterContextHelp(linkBetweenViewAndHelp, () => workspaceConfiguration.ShowContextHelp.Invoke(_workspaceContext, _workspaceView).HelpFileName, "DynamicHelp", string.Empty);

            // The toolbox view is built eagerly on the UI thread like the workspace view, but its
            // layout wrapper is created only when the toolbox is first activated.
            if (workspaceConfiguration.ToolboxConfiguration != null)
            {
                UIElement toolbarView = null;
                uiDispatcherContext.Invoke(() =>
                {
                    toolbarView = workspaceConfiguration.ToolboxConfiguration.ViewFactory.Invoke(_workspaceView);
                });
                _toolbarView = toolbarView;
                _lazyToolboxView = new Lazy<LayoutableView>(() => _layoutManager.CreateLayoutableView<WrappingToolboxView, WrappingToolboxViewModel, WrappingWorkspaceModel>(ContextCategory.Toolbox, this, null));
            }

            // Lock events keep MediaInternal in step with the locks, and a deprived lock closes
            // the workspace.
            mediaLockHelper.MediaDeprived += OnMediaDeprived;
            mediaLockHelper.MediaLocked += OnMediaLocked;
            mediaLockHelper.MediaReleased += OnMediaReleased;

            _patientClosable.AttachPatientClosingStakeholder(this);
            _workspaceChangedEvent = eventAggregator.GetEvent<WorkspaceChangedEvent>();
            // Delivered on the UI thread, so the activation logic and the configuration callbacks
            // never run on a background thread.
            _workspaceChangedEvent.Subscribe(OnWorkspaceChanged, FenterixThreadOption.UIThread);
        }

        /// <summary>
        /// Invoked as the last step of OnClosing, after every configuration callback.
        /// </summary>
        public Action<WrappingWorkspaceModel> OnWorkspaceClosed { get; set; }

        /// <summary>
        /// The first call creates the layout view through the Lazy. The configured content is
        /// placed into it before it is registered with the layout manager.
        /// </summary>
        public override void Show()
        {
            var layoutableView = _lazyView.Value;
            ((WrappingWorkspaceView)layoutableView.View).Content = _workspaceView;
            _layoutManager.RegisterView(layoutableView);
        }

        public override bool CanAdd(IEnumerable<IMediaSummaryContainer> media)
        {
            // A fresh query service is taken from the factory for each check, and the decision
            // rests entirely with the configuration.
            return _workspaceConfiguration.CanAddMedia(_queryServiceFactory(), media.ToMediaInfo());
        }

        public override bool CanAdd(AddFramesContext addFramesContext)
        {
            // Frame additions use the legacy-data query service and pass the source workspace, if
            // there is one, along with the frame media.
            return _workspaceConfiguration.CanAddMedia(_queryServiceFactoryWithLegacyData(), addFramesContext.Frames.ToMediaInfo(addFramesContext.TryGetSourceWorkspace()));
        }

        public override void Add(IEnumerable<IMediaSummaryContainer> media, out IEnumerable<IMediaFrameModel> frames)
        {
            DoAdd(() =>
            {
                var mediaList = media.ToList();
                // The memory check runs before the configuration sees the media, so a failing add
                // throws and leaves the workspace untouched. The message lists every requested
                // item.
                if (!IsEnoughMemoryAvailableToOpenMedia(mediaList))
                {
                    throw new FenterixInsufficientMemoryException("Not enough memory available to add media to the workspace (" + LogicalTypeName + "): " + string.Join(", ", mediaList));
                }
                _workspaceConfiguration.AddMedia(_mediaFactory, _workspaceView, mediaList.ToMediaInfo());
            });
            // The out parameter is always empty because the configuration handles the media itself
            // and this workspace tracks no frames.
            frames = Enumerable.Empty<IMediaFrameModel>();
        }

        public override void Add(AddFramesContext addFramesContext, out IEnumerable<IMediaFrameModel> frames)
        {
            DoAdd(() =>
            {
                var addFrames = addFramesContext.Frames;
                // Memory is checked against the media roots of the frames rather than the frames
                // themselves.
                var mediaRoots = addFrames.Select(it => it.MediaRoot).ToList();
                if (!IsEnoughMemoryAvailableToOpenMedia(mediaRoots))
                {
                    throw new FenterixInsufficientMemoryException("Not enough memory available to add media to the workspace (" + LogicalTypeName + "): " + string.Join(", ", mediaRoots));
                }
                _workspaceConfiguration.AddMedia(_mediaFactory, _workspaceView, addFrames.ToMediaInfo(addFramesContext.TryGetSourceWorkspace()));
            });
            frames = Enumerable.Empty<IMediaFrameModel>();
        }

        /// <summary>
        /// The finally block resets the flag even when the memory check or the configuration
        /// throws, so a failed add does not block a later Close.
        /// </summary>
        private void DoAdd(Action add)
        {
            try
            {
                _isAddingMedia = true;
                add();
            }
            finally
            {
                _isAddingMedia = false;
            }
        }

        public override void Remove(IEnumerable<IMediaFrameModel> frames)
        {
            // Frames are never tracked here, so there is nothing to remove and every call throws.
            throw new Exception("WrappingWorkspace does not support frames.");
        }

        public override IEnumerable<MemCostToken> CalcAddMemCost(IEnumerable<IMediaSummaryContainer> media)
        {
            return _calcAddMemCostHelperFactory().CalcMemCost(_workspaceConfiguration, media.ToList());
        }

        public VelnoLin.Business.MediaManagement.Contracts.MediaSession.IMediaWorkspaceModelInternal GetInstance()
        {
            throw new Exception("The wrapping workspace cannot create instances.");
        }

        public override IEnumerable<QueryObjection> CanCloseQuery()
        {
            // A refusal becomes a single objection carrying the configuration's localized message,
            // and an allowed close yields no objections.
            var result = _workspaceConfiguration.CanCloseWorkspace(_workspaceContext, _workspaceView);
            if (!result.IsAllowedToClose)
            {
                return new QueryObjection(result.GetLocalizedObjectionMessage()).AsEnumerable();
            }

            return Enumerable.Empty<QueryObjection>();
        }

        public override void OnClosing()
        {
            _logger.DebugFormat("Instance {0}: OnClosing() ", _instanceCount);

            // This is set before anything else, so events raised during teardown are ignored.
            _isClosed = true;

            base.OnClosing();

            // IsValueCreated is checked first because reading Value would create a layout view
            // just to unregister it.
            if (_lazyView.IsValueCreated)
            {
                _layoutManager.TryUnregisterView(_lazyView.Value);
            }
            TryDeactivateToolbox();

            _patientClosable.DetachPatientClosingStakeholder(this);
            _helpHandle.Dispose();
            _workspaceChangedEvent.Unsubscribe(OnWorkspaceChanged);
            _logger.DebugFormat("Instance {0}: Unsubscribed from OnWorkspaceChanged", _instanceCount);

            // The configuration sees WorkspaceDeactivated before WorkspaceClosed, but only if the
            // workspace was active. WorkspaceClosed is always called.
            if (_isActive)
            {
                _isActive = false;
                _workspaceConfiguration.WorkspaceDeactivated(_workspaceContext, _workspaceView);
            }

            _workspaceConfiguration.WorkspaceClosed(_workspaceContext, _workspaceView);

            OnWorkspaceClosed?.Invoke(this);
        }

        public void Close()
        {
            _logger.DebugFormat("Instance {0}: Close()", _instanceCount);

            // Closing in the middle of DoAdd, for example from a configuration callback or a
            // deprived lock, throws instead of removing the workspace under the running add.
            if (_isAddingMedia)
            {
                throw new VelnoLin.Business.MediaManagement.Contracts.Exceptions.FenterixDiscardAddMediaException("PlanningApi: Close() on Workspace was called while adding media.");
            }
            var session = _mediaSessionManager.CurrentMediaSession;
            // When there is no current session, nothing is removed and the workflow does not
            // change.
            if (session != null)
            {
                session.Remove(this);
                // Forces WPF to re-evaluate command CanExecute states, because the session
                // contents have just changed.
                CommandManager.InvalidateRequerySuggested();

                //The workspace has to perform certain workflow steps after it is closed.
                if (_workflowManager.CanPerformWorkflowStep<ExaminationWorkflowStep>())
                {
                    _workflowManager.PerformWorkflowStep<ExaminationWorkflowStep>();
                }
                else if (_workflowManager.CanPerformWorkflowStep<PatientSelectionWorkflowStep>())
                {
                    _workflowManager.PerformWorkflowStep<PatientSelectionWorkflowStep>();
                }
            }
        }

        public UIElement TryGetWorkspaceView()
        {
            return _workspaceView;
        }

        /// <summary>
        /// A workspace without a persistence configuration is never saved.
        /// </summary>
        public override bool ShouldBePersisted()
        {
            if (_workspaceConfiguration.SessionPersistenceConfiguration == null)
            {
                return false;
            }
            return _workspaceConfiguration.SessionPersistenceConfiguration.ShouldBeSaved(_workspaceContext, _workspaceView);
        }

        protected override void OnBeforeToDto()
        {
            if (_workspaceConfiguration.SessionPersistenceConfiguration == null)
            {
                return;
            }

            var data = _workspaceConfiguration.SessionPersistenceConfiguration.SaveWorkspace(_workspaceContext, _workspaceView);
            // Rejecting null here means the Base64 conversion in DefineMapV1 always gets an array;
            // an empty array is accepted.
            if (data == null)
            {
                throw new Exception("The persisted workspace must not be null. Pass an empty byte array instead.");
            }
            _workspacePersistenceDto = new WorkspacePersistenceDto(data);
        }

        protected override void OnAfterToDto()
        {
            _workspacePersistenceDto = null;
        }

        /// <summary>
        /// Always reports success with no issues, because this workspace has no frames to restore.
        /// </summary>
        protected override VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence.WorkspaceRestorationResult RestoreFrames(IEnumerable<VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence.FrameRestorationResult> frames)
        {
            return new VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence.WorkspaceRestorationResult(true, Enumerable.Empty<VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence.WorkspaceRestorationIssue>());
        }

        /// <summary>
        /// Called by the restore action in DefineMapV1, and hands the restored bytes back to the
        /// configuration.
        /// </summary>
        private void OnAfterRestore()
        {
            if (_workspaceConfiguration.SessionPersistenceConfiguration == null)
            {
                return;
            }

            _workspaceConfiguration.SessionPersistenceConfiguration.RestoreWorkspace(_workspaceContext, _workspaceView, _workspacePersistenceDto.Data);
        }

        #region RaiseEvents

        private void OnWorkspaceChanged(LayoutableView view)
        {
            if (_isClosed)
            {
                _logger.WarnFormat("Instance {0}: OnWorkspaceChanged() was called, but the workspace is already closed", _instanceCount);
                return;
            }
            _logger.DebugFormat("Instance {0}: OnWorkspaceChanged()", _instanceCount);

            // The event carries the layout view that became current. Example: if A is active and B
            // becomes current, A receives B's view and deactivates, while B receives its own view
            // and activates. A repeated event for the same view changes nothing.
            if (_lazyView.IsValueCreated && view == _lazyView.Value)
            {
                if (_isActive)
                {
                    return;
                }
                _isActive = true;
                _logger.DebugFormat("Instance {0}: OnWorkspaceChanged() -> PerformWfStep", _instanceCount);

                TryActivateToolbox();
                _workspaceConfiguration.WorkspaceActivated(_workspaceContext, _workspaceView);

                // The PlanAndTreat step is performed on each activation, after the toolbox and the
                // configuration callback.
                _workflowManager.PerformWorkflowStep<PlanAndTreatWorkflowStep>();
            }
            else
            {
                if (!_isActive)
                {
                    return;
                }
                _isActive = false;
                TryDeactivateToolbox();
                _workspaceConfiguration.WorkspaceDeactivated(_workspaceContext, _workspaceView);
            }
        }

        private void TryActivateToolbox()
        {
            if (_lazyToolboxView == null)
            {
                return;
            }
            var layoutableView = _lazyToolboxView.Value;
            var wrappingToolboxView = (WrappingToolboxView)layoutableView.View;
            // Content and title are set only on the first activation. Later activations only
            // register the existing view again.
            if (wrappingToolboxView.Content == null)
            {
                wrappingToolboxView.Content = _toolbarView;
                wrappingToolboxView.SetTitle(_workspaceConfiguration.ToolboxConfiguration.Title);
            }
            _layoutManager.RegisterView(layoutableView);
        }

        private void TryDeactivateToolbox()
        {
            // Nothing is unregistered if there is no toolbox or its view was never created.
            if (_lazyToolboxView != null && _lazyToolboxView.IsValueCreated)
            {
                _layoutManager.TryUnregisterView(_lazyToolboxView.Value);
            }
        }

        private void OnMediaLocked(IMediaBaseModel mediaBaseModel)
        {
            MediaInternal.Add(mediaBaseModel);
        }

        private void OnMediaReleased(IMediaBaseModel mediaBaseModel)
        {
            MediaInternal.Remove(mediaBaseModel);
        }

        private void OnMediaDeprived(DeprivedLock deprivedLock)
        {
            // The lock event is handled on the UI thread. The configuration is told which lock was
            // lost and the workspace then closes, so Close can throw here if an add is in
            // progress.
            _uiDispatcherContext.Invoke(() =>
            {
                _workspaceConfiguration.LocksDeprivedCallback(_workspaceContext, _workspaceView, deprivedLock);

                Close();
            });
        }

        #endregion RaiseEvents

        /// <summary>
        /// Only volume media are exported, each wrapped in a DummyGenXFrame. ToList takes a
        /// snapshot, so later lock changes do not alter a returned list.
        /// </summary>
        public IEnumerable<IMediaFrameModel> ExportableMediaFrames => MediaInternal.OfType<IVolumeModel>().Select(it => new DummyGenXFrame(it)).ToList();

        private static void DefineMapV1()
        {
            // The DTO's bytes are stored as a Base64 string under the key "Data" and decoded back
            // into a byte array on restore.
            MetaDataMapper.DefineMap<WorkspacePersistenceDto>(1, "Evvovik.Api.Planning.WorkspacePersistenceDto", false)
                .ActionTo((m, i) => { i.Data = Convert.FromBase64String(m.GetValue<string>("Data", null)); })
                .ActionFrom((i, m) => m.SetValue("Data", "Evvovik.Api.Planning.WorkspacePersistenceDto", 1, Convert.ToBase64String(i.Data)));

            // The model map persists only the DTO field, and its restore action calls
            // OnAfterRestore.
            MetaDataMapper.DefineMap<WrappingWorkspaceModel>(1, "Evvovik.Api.Planning.WrappingWorkspaceModel", false)
                .Prop(i => i._workspacePersistenceDto)
                .ActionTo((m, i) => i.OnAfterRestore());
        }
    }
}
