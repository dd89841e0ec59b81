/*
 * Workspace instance that wraps a view made by the configuration's ViewFactory and holds no media
 * of its own. It refuses all media: both CanAdd overloads return false, and the Add and Remove
 * overloads throw InvalidOperationException. Closing marks it closed and notifies the
 * configuration, and WorkspaceFactory uses that flag to refuse any later Show. It is never
 * persisted, its layout and restore hooks do nothing, and restoration always reports success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.MediaManagement.MediaSession;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Memory;

namespace Evvovik.Api.Common.V2.Internal.MediaWorkspace
{
    internal class WrappingWorkspaceModel : MediaWorkspaceBase, IExportableMediaWorkspace
    {
        private readonly ILayoutManager _layoutManager;
        private readonly WorkspaceTypeConfiguration _workspaceConfiguration;
        private readonly Lazy<LayoutableView> _lazyView;
        /// <summary>
        /// Created once per instance; the view factory receives it, and WorkspaceFactory assigns
        /// its actions.
        /// </summary>
        public WorkspaceController WorkspaceController { get; }
        public bool IsClosed { get; private set; }

        public WrappingWorkspaceModel(MediaWorkspaceBaseDIArgs baseDiArgs, ILayoutManager layoutManager,
            WorkspaceTypeConfiguration workspaceConfiguration)
            : base(baseDiArgs, workspaceConfiguration.LogicalTypeName, "Evvovik.Api.Common.V2.Internal", workspaceConfiguration.Title)
        {
            _layoutManager = layoutManager;
            _workspaceConfiguration = workspaceConfiguration;
            WorkspaceController = new WorkspaceController();
            // The view is built on the first Show only, and later Show calls register this same
            // view again instead of building a new one.
            _lazyView = new Lazy<LayoutableView>(() => new LayoutableView(
                workspaceConfiguration.ViewFactory(WorkspaceController), ContextCategory.All, string.Empty));
        }

        public override void Show()
        {
            // Reading Value here is what runs ViewFactory, which receives this workspace's
            // controller.
            _layoutManager.RegisterView(_lazyView.Value);
        }

        public override bool CanAdd(IEnumerable<IMediaSummaryContainer> media) => false;
        public override bool CanAdd(AddFramesContext addFramesContext) => false;
        public override void Add(IEnumerable<IMediaSummaryContainer> media, out IEnumerable<IMediaFrameModel> frames)
        {
            throw new InvalidOperationException("Cannot add media to this workspace.");
        }

        public override void Add(AddFramesContext addFramesContext, out IEnumerable<IMediaFrameModel> frames)
        {
            throw new InvalidOperationException("Cannot add frames to this workspace.");
        }

        public override void Remove(IEnumerable<IMediaFrameModel> frames)
        {
            throw new InvalidOperationException("Cannot remove frames to this workspace.");
        }

        public override IEnumerable<MemCostToken> CalcAddMemCost(IEnumerable<IMediaSummaryContainer> media)
            => Enumerable.Empty<MemCostToken>();

        /// <summary>
        /// Instances are not prototypes; PrototypeWorkspaceModel is the one that creates them.
        /// </summary>
        public IMediaWorkspaceModelInternal GetInstance() => throw new Exception("The wrapping workspace cannot create instances.");

        /// <summary>
        /// Returning no objections means this workspace never holds up a close.
        /// </summary>
        public override IEnumerable<QueryObjection> CanCloseQuery()
        {
            return Enumerable.Empty<QueryObjection>();
        }

        public override void OnClosing()
        {
            // Set before the configuration is called, so IsClosed is true even if OnClosed throws.
            IsClosed = true;
            _workspaceConfiguration.OnClosed();
        }

        public override bool ShouldBePersisted() => false;

        #region Layout

        protected override void OnBeforeToDto()
        {
        }

        protected override void OnAfterToDto()
        {
        }

        protected override WorkspaceRestorationResult RestoreFrames(IEnumerable<FrameRestorationResult> frames)
        {
            return new WorkspaceRestorationResult(true, Enumerable.Empty<WorkspaceRestorationIssue>());
        }

        private void OnAfterRestore()
        {
        }

        #endregion

        #region Slicing

        private void OnWorkspaceChanged(LayoutableView view)
        {
        }

        #endregion

        /// <summary>
        /// No frames are offered for export.
        /// </summary>
        public IEnumerable<IMediaFrameModel> ExportableMediaFrames => Enumerable.Empty<IMediaFrameModel>();
    }
}
