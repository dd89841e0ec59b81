using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Tools.Extensions.Rendering.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Viewsets;
using System;

namespace Evvovik.Exposure.Common.Viewsets
{
    /// <summary>
    /// Renderer factory for images with viewset
    /// </summary>
    /// <seealso cref="IRendererFactory" />
    public class ViewsetScanRendererFactory : IRendererFactory
    {
        #region Fields and properties

        /// <summary>
        /// The viewset repository
        /// </summary>
        private readonly IViewsetRepository _viewsetRepository;

        /// <summary>
        /// The viewset renderer
        /// </summary>
        private readonly IViewsetRenderer _viewsetRenderer;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewsetScanRendererFactory"/> class.
        /// </summary>
        /// <param name="viewsetRepository">The viewset repository.</param>
        /// <param name="viewsetRenderer">The viewset renderer.</param>
        public ViewsetScanRendererFactory(IViewsetRepository viewsetRepository, IViewsetRenderer viewsetRenderer)
        {
            _viewsetRepository = viewsetRepository;
            _viewsetRenderer = viewsetRenderer;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Determines whether this instance can handle the specified renderer context.
        /// </summary>
        /// <param name="context">The renderer context.</param>
        /// <returns>
        ///   <c>true</c> if this instance can handle; otherwise, <c>false</c>.
        /// </returns>
        public bool CanHandle(object context)
        {
            // Only scan models that report themselves as viewset scans are claimed. Any other
            // object, including null, yields false, so another factory can take the context.
            return context is IScanModel && QueryExtensions.IsViewsetScan((IScanModel)context);
        }

        /// <summary>
        /// Creates the renderer.
        /// </summary>
        /// <param name="context">The renderer context.</param>
        /// <returns>A <see cref="IRenderer"/> of a partiuclar type of rendering objects.</returns>
        public IRenderer CreateRenderer(object context)
        {
            // The cast assumes CanHandle accepted the same context; a non-scan context throws
            // InvalidCastException here. Metadata is loaded again on every call and never cached.
            return new ViewsetRendererAdapter(_viewsetRenderer, _viewsetRepository.LoadMetadata((IScanModel)context));
        }

        /// <summary>
        /// Gets the type of the renderer.
        /// </summary>
        /// <param name="context">The renderer context.</param>
        /// <returns>
        /// Type of the renderer.
        /// </returns>
        public Type GetRendererType(object context)
        {
            // The type is fixed whatever the context is, and it must stay in step with the adapter
            // built in CreateRenderer.
            return typeof(ViewsetRendererAdapter);
        }

        #endregion
    }
}
