/*
 * Adapts an image export configuration to the image-view export provider contract. Reading
 * ExportableImageViewInfo asks the configuration for the export items of the open workspace and
 * pairs each with its media model, a short descriptor name and workspace metadata, passing this
 * provider along. RenderExportableImageView later takes one such info, rebuilds a single export
 * item from it and renders that item on the UI dispatcher.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Imaging;
using JetBrains.Annotations;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Progress;
using VelnoLin.Tools.Extensions.Rendering;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Api.Planning.V3.Configuration;
using Evvovik.Api.Planning.V3.Internal.WorkspaceAndPhaseManagement;
using Evvovik.Api.Planning.V3.Runtime.AggregationContexts;

namespace Evvovik.Api.Planning.V3.Internal.Export.ImageExport
{
    [UsedImplicitly]
    internal class WrappingImageExportProvider : IImageViewExportProvider, INotifyPropertyChanged
    {
        private readonly IWorkspaceScope _workspaceScope;
        private readonly Func<IWorkspaceContext> _workspaceContextFactory;
        private readonly IMediaManager _mediaManager;
        private readonly IUIDispatcherContext _uiDispatcherContext;
        private readonly ImageExportConfiguration _imageExportConfiguration;
        private readonly IMediaDescriptorNameResolver _mediaDescriptorNameResolver;

        public WrappingImageExportProvider(IWorkspaceScope workspaceScope, Func<IWorkspaceContext> workspaceContextFactory,
            IMediaManager mediaManager, IUIDispatcherContext uiDispatcherContext,
            ImageExportConfiguration imageExportConfiguration, IMediaDescriptorNameResolver mediaDescriptorNameResolver)
        {
            _mediaDescriptorNameResolver = mediaDescriptorNameResolver;
            _workspaceScope = workspaceScope;
            _workspaceContextFactory = workspaceContextFactory;
            _mediaManager = mediaManager;
            _uiDispatcherContext = uiDispatcherContext;
            _imageExportConfiguration = imageExportConfiguration;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Out of viewInfo, only ViewId, the media Guid, ViewTitle and MediaFrameTypeName reach the
        /// renderer, along with limitSize; resolution is always returned as null.
        /// </summary>
        public BitmapSource RenderExportableImageView(
            ExportableImageViewInfo viewInfo, 
            Size limitSize, 
            VisualScaling canvasElementsScalingFactor,
            out double? resolution)
        {
            resolution = null;
            IEnumerable<BitmapSource> result = null;

            // The rendering runs inside the dispatcher delegate, and result is read only after
            // Invoke returns, so Invoke must have run the delegate by then or result stays null.
            _uiDispatcherContext.Invoke(() =>
            {
                result = _imageExportConfiguration.Render(new RenderInfo(
                    new ImageExportItem(viewInfo.ViewId, viewInfo.MediaBase.Guid, viewInfo.ViewTitle, viewInfo.MediaFrameTypeName).AsEnumerable(),
                    limitSize));
            });

            // Exactly one bitmap is expected for the one-item request; Single throws if Render
            // yields none or several.
            return result.Single();
        }

        /// <summary>
        /// With no workspace instance open, the property returns an empty sequence without calling
        /// the context factory or the media manager.
        /// </summary>
        public IEnumerable<ExportableImageViewInfo> ExportableImageViewInfo =>
            _workspaceScope.IsWorkspaceInstanceOpen
                ? _imageExportConfiguration.QueryExportItems(_workspaceContextFactory())
                    .Select(it =>
                    {
                        // The looked-up model is dereferenced for its MediaDescriptor, so every
                        // item's RelatedMedia must resolve to a model.
                        var mediaModel = _mediaManager.GetMediaModel<IMediaBaseModel>(it.RelatedMedia);

                        return new ExportableImageViewInfo(
                            it.ViewId,
                            mediaModel,
                            _mediaDescriptorNameResolver.ShortName(mediaModel.MediaDescriptor),
                            it.SceneTypeName,
                            _workspaceScope.WorkspaceConfiguration.LogicalTypeName,
                            _workspaceScope.WorkspaceConfiguration.Title,
                            it.ViewTitle,
                            this);
                    })
                    .ToList()
                : Enumerable.Empty<ExportableImageViewInfo>();
    }
}
