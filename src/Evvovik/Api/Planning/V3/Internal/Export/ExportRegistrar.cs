/*
 * Gathers the export registrations an extension makes and passes them on to the container, the
 * plugin factory and the image view provider registrar. Custom export configurations are only held
 * in a list when registered, and reach the plugin factory only when RegisterExportPlugins runs. So
 * that call has to follow every custom registration. Image export is handled at once: the
 * configuration is put into the container, then the wrapping provider is made and registered, and
 * a second image export registration throws.
 */
namespace Evvovik.Api.Planning.V3.Internal.Export
{
    using System;
    using System.Collections.Generic;
    using VelnoLin.Business.MediaManagement.Contracts.Export;
    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Tools.Extensions.Container.Contracts;
    using Evvovik.Api.Planning.V3.Configuration;
    using Evvovik.Api.Planning.V3.Internal.Export.Custom;
    using Evvovik.Api.Planning.V3.Internal.Export.ImageExport;
    using Evvovik.Api.Planning.V3.Internal.Framework;
    using Evvovik.Sidexis.Business.Common.Contracts.Export;
    
    internal class ExportRegistrar : IExportRegistrar
    {
        /// <summary>
        /// Holds custom export configurations in the order they were registered, until
        /// RegisterExportPlugins runs; duplicates are kept, and nothing is checked by name.
        /// </summary>
        private readonly List<CustomExportConfiguration> _exportPlugins = new List<CustomExportConfiguration>();
        private readonly IFenterixContainer _container;
        private readonly IExportPluginsFactory _exportPluginsFactory;
        private readonly Func<WrappingImageExportProvider> _wrappingImageExportProviderFactory;
        private readonly IImageViewExportProviderRegistrar _imageViewExportProviderRegistrar;

        /// <summary>
        /// Stays false until the first RegisterImageExport call sets it; after that, any further
        /// call fails in AssertCalledOnce.
        /// </summary>
        private bool _isImageExportRegistered;

        public ExportRegistrar(IFenterixContainer container,
                               IExportPluginsFactory exportPluginsFactory,
                               Func<WrappingImageExportProvider> wrappingImageExportProviderFactory,
                               IImageViewExportProviderRegistrar imageViewExportProviderRegistrar)
        {
            _container = container;
            _exportPluginsFactory = exportPluginsFactory;
            _wrappingImageExportProviderFactory = wrappingImageExportProviderFactory;
            _imageViewExportProviderRegistrar = imageViewExportProviderRegistrar;
        }

        public void RegisterCustomExport(CustomExportConfiguration customExportConfiguration)
        {
            Assertion.NotNull(customExportConfiguration, () => customExportConfiguration);
            _exportPlugins.Add(customExportConfiguration);
        }

        public void RegisterImageExport(ImageExportConfiguration imageExportConfiguration)
        {
            Assertion.NotNull(imageExportConfiguration, () => imageExportConfiguration);
            // AssertCalledOnce returns true when the flag is false and throws when it is already
            // true, so a second call fails here before anything is registered.
            _isImageExportRegistered = _isImageExportRegistered.AssertCalledOnce(nameof(RegisterImageExport));

            // The configuration enters the container as a singleton before the provider factory
            // delegate is invoked.
            _container.RegisterSingletonInstance(imageExportConfiguration);
            var wrappingImageExportProvider = _wrappingImageExportProviderFactory();
            _imageViewExportProviderRegistrar.RegisterProvider(wrappingImageExportProvider);
        }

        public void RegisterExportPlugins()
        {
            // Each buffered configuration is registered under its Name; calling this method twice
            // registers every plugin a second time.
            foreach (var exportPluginConfiguration in _exportPlugins)
            {
                // The lambda runs later, when the factory creates a plugin, and passes this
                // iteration's configuration to Initialize.
                var closureCopy = exportPluginConfiguration;
                _exportPluginsFactory.RegisterExportPlugin<WrappingExportPlugin>(exportPluginConfiguration.Name,
                                                                                 plugin => plugin.Initialize(closureCopy));
            }
        }
    }
}
