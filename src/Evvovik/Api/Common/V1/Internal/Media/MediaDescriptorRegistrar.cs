using System.Linq;

using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Infrastructure.Core.Assertions;

using Evvovik.Api.Common.V1.Media;

namespace Evvovik.Api.Common.V1.Internal.Media
{
    /// <summary>
    /// Creates a descriptor when its logical name is unknown and otherwise updates it. An update
    /// replaces only the translations, and the icon is replaced whenever an icon key is given.
    /// </summary>
    internal class MediaDescriptorRegistrar : IMediaDescriptorRegistrar
    {
        private readonly IMediaBaseDescriptorManager _mediaBaseDescriptorManager;

        public MediaDescriptorRegistrar(IMediaBaseDescriptorManager mediaBaseDescriptorManager)
        {
            _mediaBaseDescriptorManager = mediaBaseDescriptorManager;
        }

        public IMediaDescriptorSummary RegisterOrUpdateMediaDescriptor(MediaDescriptorConfiguration mediaDescriptorConfiguration)
        {
            // A null configuration fails here before any manager call, so nothing is looked up or
            // saved.
            Assertion.NotNull(mediaDescriptorConfiguration, nameof(mediaDescriptorConfiguration));
            return new MediaDescriptorSummary(RegisterOrUpdateDescriptor(mediaDescriptorConfiguration));
        }

        /// <summary>
        /// The logical name is the key that decides between creating and updating a descriptor.
        /// </summary>
        private IMediaBaseDescriptorModel RegisterOrUpdateDescriptor(MediaDescriptorConfiguration mediaDescriptorConfiguration)
        {
            var mediaBaseDescriptorModel =
                _mediaBaseDescriptorManager.TryGetByLogicalName(mediaDescriptorConfiguration.LogicalName);

            if (mediaBaseDescriptorModel == null)
            {
                // Category and classification are converted first, so an unmapped value throws
                // before anything is saved.
                mediaBaseDescriptorModel = _mediaBaseDescriptorManager.CreateMediaBaseDescriptorModel(
                    mediaDescriptorConfiguration.LogicalName,
                    mediaDescriptorConfiguration.MediaCategory.ToFenterix(),
                    mediaDescriptorConfiguration.MediaClassification.ToFenterix(),
                    mediaDescriptorConfiguration.IsXray,
                    true,
                    mediaDescriptorConfiguration.DescriptorLocalizations.Select(it =>
                        new MediaDescriptorLocalization(it.Culture, it.ShortName, it.VerboseName)).ToList(),
                    mediaDescriptorConfiguration.ClassicTakeType,
                    mediaDescriptorConfiguration.AnatomicRegions);
            }
            else
            {
                // On update, category, classification, X-ray flag, take type and anatomic regions
                // stay as stored. Only the cultures are rebuilt from the configuration.
                mediaBaseDescriptorModel.ClearCultures();
                foreach (var descriptorLocalizationConfiguration in mediaDescriptorConfiguration.DescriptorLocalizations)
                {
                    mediaBaseDescriptorModel.AddOrUpdateCulture(new MediaDescriptorLocalization(descriptorLocalizationConfiguration.Culture, descriptorLocalizationConfiguration.ShortName, descriptorLocalizationConfiguration.VerboseName));
                }
            }
            
            // Saved before the icon update, which addresses the descriptor by logical name and so
            // needs it to exist.
            _mediaBaseDescriptorManager.SaveMediaBaseDescriptorModel(mediaBaseDescriptorModel);

            // A null key leaves any existing icon in place. A key that is not a valid absolute URI
            // throws in the Uri constructor, after the save has already happened.
            if (mediaDescriptorConfiguration.IconResourceKey != null)
            {
                var bitmapImage = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(mediaDescriptorConfiguration.IconResourceKey, System.UriKind.Absolute));
                _mediaBaseDescriptorManager.UpdateIcon(mediaDescriptorConfiguration.LogicalName, bitmapImage.ToPngStream().ToArray());
            }

            return mediaBaseDescriptorModel;
        }
    }
}
