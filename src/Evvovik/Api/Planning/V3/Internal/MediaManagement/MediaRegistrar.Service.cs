using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.MediaBase;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Resources;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Media;
using Evvovik.Api.Planning.V3.Configuration;
using Evvovik.Api.Planning.V3.MediaModelTypes;
using Evvovik.Api.Planning.V3.Runtime.AggregationContexts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;


namespace Evvovik.Api.Planning.V3.Internal.MediaManagement
{

    /// <summary>
    /// Registers custom media types with the host: one descriptor, one container model type and one
    /// loader/saver pair per logical name. Registrations live only in this instance's list.
    /// </summary>
    internal class MediaRegistrar : IMediaRegistrar
    {

        private readonly IFenterixContainer               _container;
        private readonly IMediaContext               _mediaContext;
        private readonly IMediaBaseDescriptorManager _mediaBaseDescriptorManager;
        private readonly List<Tuple
        <MediaDescriptorConfiguration,
                MediaBaseConfiguration>> _configurations;



        public MediaRegistrar(IFenterixContainer container, IMediaContext mediaContext, IMediaBaseDescriptorManager mediaBaseDescriptorManager)
        {
            _container                   = container;
            _mediaContext                = mediaContext;
            _mediaBaseDescriptorManager  = mediaBaseDescriptorManager;
            _configurations                = new List<Tuple<MediaDescriptorConfiguration, MediaBaseConfiguration>>();
        }



        public void RegisterMedia(MediaDescriptorConfiguration mediaDescriptorConfiguration, MediaBaseConfiguration mediaBaseConfiguration)
        {
            Assertion.NotNull(mediaDescriptorConfiguration, () => mediaDescriptorConfiguration);
            Assertion.NotNull(mediaBaseConfiguration,       () => mediaBaseConfiguration);

            // Payload type and storage extension must each be unique, because lookups go by
            // payload type and the host tells media apart by file extension. The check runs before
            // any host registration, so a duplicate leaves nothing half registered.
            if (_configurations.Any(it => it.Item2.PayloadType == mediaBaseConfiguration.PayloadType))
            {
                throw new Exception($"A media for the type '{mediaBaseConfiguration.PayloadType.FullName}' is already registered.");
            }

            if (_configurations.Any(it => it.Item2.StorageFileExtension == mediaBaseConfiguration.StorageFileExtension))
            {
                throw new Exception($"A media for the storage extension '{mediaBaseConfiguration.StorageFileExtension}' is already registered.");
            }

            // The descriptor is saved before the model type and loader are registered under the
            // same logical name. The pair is recorded only after both steps succeed, so a throw in
            // either leaves it unrecorded.
            RegisterDescriptor(mediaDescriptorConfiguration);
            RegisterMediaBase(mediaDescriptorConfiguration, mediaBaseConfiguration);

            _configurations.Add(new Tuple<MediaDescriptorConfiguration, MediaBaseConfiguration>(mediaDescriptorConfiguration, mediaBaseConfiguration));
        }


        /// <summary>
        /// Throws rather than returning null when the payload type was never registered.
        /// </summary>
        public Tuple<MediaDescriptorConfiguration, MediaBaseConfiguration> GetConfigurationFor(Type payloadType)
        {
            var pair = _configurations.FirstOrDefault(it => it.Item2.PayloadType == payloadType);

            if (pair == null)
            {
                throw new Exception($"Media of type {payloadType.Name} was not found in the media configuration.");
            }

            return pair;
        }






        private void RegisterDescriptor(MediaDescriptorConfiguration mediaDescriptorConfiguration)
        {
            // An existing descriptor with this logical name is reused and its localizations are
            // replaced, so registering again at each start does not create duplicates.
            var mediaBaseDescriptorModel = _mediaBaseDescriptorManager.TryGetByLogicalName(mediaDescriptorConfiguration.LogicalName);

            if (mediaBaseDescriptorModel == null)
            {
                mediaBaseDescriptorModel = _mediaBaseDescriptorManager.CreateMediaBaseDescriptorModel
                (
                    mediaDescriptorConfiguration.LogicalName,
                    MediaCategory.Extension, //Is only necessary for medias with legacy DBE. Otherwise media types ImageData, ExtensionData, ReportData and VolumeData will be used.
                    MediaClassification.Planning, //Is only necessary for medias with legacy DBE. Otherwise all media types are supported.
                    false,
                    true, //Since we don't support backup versions yet. (MediaBackupVersion Tag)
                    mediaDescriptorConfiguration.DescriptorLocalizations.Select(it => new MediaDescriptorLocalization(it.Culture, it.ShortName, it.VerboseName)).ToList(),
                    null,
                    string.Empty
                );
            }
            else
            {
                // Clearing first drops cultures that are no longer in the configuration instead of
                // keeping stale names.
                mediaBaseDescriptorModel.ClearCultures();
                foreach (var localization in mediaDescriptorConfiguration.DescriptorLocalizations)
                {
                    mediaBaseDescriptorModel.AddOrUpdateCulture(new MediaDescriptorLocalization(localization.Culture, localization.ShortName, localization.VerboseName));
                }

            }

            _mediaBaseDescriptorManager.SaveMediaBaseDescriptorModel(mediaBaseDescriptorModel);

            // The icon is optional; the key must be an absolute URI, or the Uri constructor
            // throws.
            if (mediaDescriptorConfiguration.IconResourceKey != null)
            {
                var icon = new BitmapImage(new Uri(mediaDescriptorConfiguration.IconResourceKey, UriKind.Absolute));
                _mediaBaseDescriptorManager.UpdateIcon(
                    mediaDescriptorConfiguration.LogicalName,
                    icon.ToPngStream().ToArray());
            }

        }

        private void RegisterMediaBase(MediaDescriptorConfiguration mediaDescriptorConfiguration, MediaBaseConfiguration mediaBaseConfiguration)
        {
            // Register the dummy IMediaBaseLoader for our defined media base type.
            _container.RegisterType
            (
                typeof(IMediaBaseModel),
                typeof(WrappingMediaBaseModel),
                mediaDescriptorConfiguration.LogicalName
            );

            // The loader defers to the configured factory at load time, so each load builds a
            // fresh model from the shared media context.
            var dummyLoader = new DummyMediaLoader(mediaDescriptorConfiguration.LogicalName, mediaLoadInfo => mediaBaseConfiguration.ModelFactory(_mediaContext, mediaLoadInfo));

            // Both loader and saver are singletons added to the host's loader and saver roles,
            // which lets the host find them for this media type.
            _container.Fluent(c =>
                c.RegisterSingletonInstance(dummyLoader)
                    .AddToRoles<VelnoLin.Business.MediaManagement.Contracts.LoadSave.IMediaBaseModelLoader>()
            );

            // Register the dummy IMediaBaseSaver for our defined media base type.
            var dummySaver = new DummyMediaSaver
            (
                mediaDescriptorConfiguration.LogicalName
            );

            _container.Fluent(c =>
                c.RegisterSingletonInstance(dummySaver)
                    .AddToRoles<VelnoLin.Business.MediaManagement.Contracts.LoadSave.IMediaBaseModelSaver>()
            );
        }

    }

}
