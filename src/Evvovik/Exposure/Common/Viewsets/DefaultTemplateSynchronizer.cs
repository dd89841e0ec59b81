/*
 * Brings the stored viewset template configuration in line with the default configuration embedded
 * in this assembly. First the embedded XML is parsed. Then a media descriptor with a rendered PNG
 * icon is created for each default template whose descriptor name is unknown. If a configuration
 * is already stored, the defaults are merged into it, and the result is saved through the chunk
 * service. All of this runs through StaInvoke, because icon rendering uses WPF bitmap types.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Data.Services.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Data.Services.Viewsets;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Media;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;

namespace Evvovik.Exposure.Common.Viewsets
{
    public class DefaultTemplateSynchronizer
    {
        private readonly IChunkService _chunkService;
        private readonly IViewsetRenderer _viewsetRenderer;
        private readonly IMediaBaseDescriptorManager _mediaBaseDescriptorManager;

        public DefaultTemplateSynchronizer(IChunkService chunkService, IViewsetRenderer viewsetRenderer, IMediaBaseDescriptorManager mediaBaseDescriptorManager)
        {
            _chunkService = chunkService;
            _viewsetRenderer = viewsetRenderer;
            _mediaBaseDescriptorManager = mediaBaseDescriptorManager;
        }

        public void SynchronizeDefaultTemplates()
        {
            StaThreadHelper.StaInvoke(DoSynchronize);
        }

        private void DoSynchronize()
        {
            var config = Assembly.GetExecutingAssembly()
                .GetManifestResourceStream(GetType().Namespace + ".Resources.ViewsetTemplateConfiguration.xml")
                .ToViewsetTemplateConfig();
            // Descriptors are created for every embedded default template, even one that the merge
            // below leaves out.
            CreateMissingDescriptors(config.Templates);

            if (_chunkService.ViewsetTemplateConfigExists())
            {
                config = MergeConfigs(config);
            }

            _chunkService.SaveViewsetTemplateConfiguration(config);
        }

        private void CreateMissingDescriptors(IEnumerable<ViewsetTemplateDto> viewsetTemplateDtos)
        {
            foreach (var template in viewsetTemplateDtos)
            {
                var mediaDescriptorModel = _mediaBaseDescriptorManager.TryGetByLogicalName(template.AssociatedMediaDescriptorName);
                if (mediaDescriptorModel == null)
                {
                    // New descriptors are Scan category with Dental classification, and get one
                    // localization per culture entry of the template. GetCultureInfo throws on a
                    // culture name that .NET does not know.
                    mediaDescriptorModel = _mediaBaseDescriptorManager.CreateMediaBaseDescriptorModel(template.AssociatedMediaDescriptorName, MediaCategory.Scan, MediaClassification.Dental, true, true,
                       template.DescriptorLocalizations.Select(it => new MediaDescriptorLocalization(CultureInfo.GetCultureInfo(it.Culture), it.ShortName, it.VerboseName)).ToList(),
                       null, string.Empty);
                    _mediaBaseDescriptorManager.SaveMediaBaseDescriptorModel(mediaDescriptorModel);

                    // The icon is attached only after the descriptor has been saved, and it is
                    // addressed by the descriptor's logical name.
                    _mediaBaseDescriptorManager.UpdateIcon(mediaDescriptorModel.LogicalName, RenderIcon(template));
                }
            }
        }

        /// <summary>
        /// The icon is rendered from the template layout at the normed scale and saved as PNG. Only this method
        /// touches the WPF bitmap types.
        /// </summary>
        private byte[] RenderIcon(ViewsetTemplateDto template)
        {
            var bitmapSource = _viewsetRenderer.Render(new ViewsetDto
            {
                TotalSize = template.TotalSize,
                ViewBoxes = template.ViewBoxes
            }, true, false, ViewsetDefinitions.NormedScale);
            return bitmapSource.ToPngStream().ToArray();
        }

        private ViewsetTemplateConfiguration MergeConfigs(ViewsetTemplateConfiguration defaultConfig)
        {
            var existingConfig = _chunkService.LoadViewsetTemplateConfiguration();
            // Pairs each stored template with the default template of the same descriptor name.
            // SingleOrDefault throws if the defaults hold that name twice.
            var zipTemplates = existingConfig.Templates.Select(it => new { ExistingTemplate = it, DefaultTemplate = defaultConfig.Templates.SingleOrDefault(it2 => it2.AssociatedMediaDescriptorName == it.AssociatedMediaDescriptorName) }).ToList();
            // A matching default replaces the stored template and is flagged as a system template.
            // A stored template with no default is kept and flagged as not a system one. Defaults
            // with no stored match are not added, and the stored order is kept. For example,
            // stored [A, X] with defaults [A, B] gives [default A (system), X (not system)].
            var mergedTemplates = zipTemplates.Select(it => new { IsSystemTemplate = it.DefaultTemplate != null, Template = it.DefaultTemplate ?? it.ExistingTemplate }).ToList();
            foreach (var template in mergedTemplates)
            {
                template.Template.IsSystemTemplate = template.IsSystemTemplate;
            }

            // Only the template list changes. The countdown, guidance image and sensor holder
            // settings keep their stored values.
            return new ViewsetTemplateConfiguration
            {
                ExposureCountdownInSeconds = existingConfig.ExposureCountdownInSeconds,
                ShowGuidanceImage = existingConfig.ShowGuidanceImage,
                SensorHolderSystem = existingConfig.SensorHolderSystem,
                Templates = mergedTemplates.Select(it => it.Template).ToList(),
            };
        }
    }
}
