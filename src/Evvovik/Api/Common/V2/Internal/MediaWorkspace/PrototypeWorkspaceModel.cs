/*
 * Serves as the prototype for one configured workspace type, and WorkspaceRegistrar registers it
 * with the media workspace manager. Both CanAdd overloads convert the incoming media into API
 * containers through MediaContainerFactory and let the WorkspaceTypeConfiguration decide.
 * GetInstance passes that same configuration to the injected factory, so each call produces a new
 * WrappingWorkspaceModel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools.Extensions.Memory;
using Evvovik.Api.Common.V2.Internal.Media;
using Evvovik.Api.Common.V2.Media;
using Evvovik.Api.Common.V2.MediaWorkspace;

namespace Evvovik.Api.Common.V2.Internal.MediaWorkspace
{
    /// <summary>
    /// Prototype, from which new workspace instances can be created.
    /// </summary>
    internal class PrototypeWorkspaceModel : IMediaWorkspacePrototype
    {
        private readonly Func<WorkspaceTypeConfiguration, WrappingWorkspaceModel> _workspaceFactory;
        private readonly WorkspaceTypeConfiguration _workspaceConfiguration;
        private readonly MediaContainerFactory _mediaContainerFactory;

        public PrototypeWorkspaceModel(
            Func<WorkspaceTypeConfiguration, WrappingWorkspaceModel> workspaceFactory,
            WorkspaceTypeConfiguration workspaceConfiguration,
            MediaContainerFactory mediaContainerFactory)
        {
            _workspaceFactory = workspaceFactory;
            _workspaceConfiguration = workspaceConfiguration;
            _mediaContainerFactory = mediaContainerFactory;

            LogicalTypeName = workspaceConfiguration.LogicalTypeName;
            // WrappingWorkspaceModel passes this same category string to its base, so the
            // prototype and its instances report one category.
            LogicalCategoryName = "Evvovik.Api.Common.V2.Internal";

            MixinContainer = new VelnoLin.Tools.Extensions.Mixins.MixinContainer(this);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public string LogicalTypeName { get; }
        public string LogicalCategoryName { get; }
        public VelnoLin.Tools.Extensions.Mixins.MixinContainer MixinContainer { get; }

        public bool CanAdd(AddFramesContext addFramesContext)
        {
            // Only each frame's MediaRoot is converted, so frame positions in the context never
            // reach the configuration.
            return _workspaceConfiguration.CanAddMedia(
                addFramesContext.Frames.Select(it => _mediaContainerFactory.ToApi(it.MediaRoot)).ToList());
        }

        public bool CanAdd(IEnumerable<IMediaSummaryContainer> media)
        {
            return _workspaceConfiguration.CanAddMedia(
                media.Select(it => _mediaContainerFactory.ToApi(it)).ToList());
        }

        /// <summary>
        /// Adding is treated as free: no memory cost tokens are reported.
        /// </summary>
        public IEnumerable<MemCostToken> CalcAddMemCost(IEnumerable<IMediaSummaryContainer> media) => Enumerable.Empty<MemCostToken>();

        /// <summary>
        /// Nothing is cached, so every call creates a separate workspace, which WorkspaceFactory
        /// casts back to WrappingWorkspaceModel.
        /// </summary>
        public IMediaWorkspaceModelInternal GetInstance() =>
            _workspaceFactory(_workspaceConfiguration);
    }
}
