/*
 * Reads and saves viewset templates through the viewset data service. Saving first checks every
 * template against the media descriptors known to the descriptor data service, collecting all
 * violations and throwing one ArgumentException that lists them on separate lines. Only when
 * nothing is wrong does it load the current configuration, replace its Templates list and save
 * that whole object, so the configuration's other contents are kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Data.Services.Contracts.Viewsets;

namespace VelnoLin.Business.MediaManagement.Viewset
{
    public class ViewsetTemplateService : IViewsetTemplateService
    {
        private readonly IMediaBaseDescriptorDataService _mediaBaseDescriptorDataService;
        private readonly IViewsetDataService _viewsetDataService;

        public ViewsetTemplateService(IMediaBaseDescriptorDataService mediaBaseDescriptorDataService,
                                      IViewsetDataService viewsetDataService)
        {
            _mediaBaseDescriptorDataService = mediaBaseDescriptorDataService;
            _viewsetDataService = viewsetDataService;
        }

        public IReadOnlyCollection<ViewsetTemplateDto> GetTemplateConfiguration()
        {
            return _viewsetDataService.GetTemplateConfiguration().Templates;
        }

        public void SaveTemplateConfiguration(IReadOnlyCollection<ViewsetTemplateDto> templates)
        {
            AssertViewsetConfigurationIsValid(templates);

            var viewsetTemplateConfiguration = _viewsetDataService.GetTemplateConfiguration();
            viewsetTemplateConfiguration.Templates = templates.ToList();
            _viewsetDataService.SaveTemplateConfiguration(viewsetTemplateConfiguration);
        }

        private void AssertViewsetConfigurationIsValid(IEnumerable<ViewsetTemplateDto> viewsetTemplates)
        {
            var validationResult = new ValidationResult();

            // Fetched once before the loop, so each template's name check runs against the same
            // list.
            var allExistingMediaBaseDescriptors = _mediaBaseDescriptorDataService.GetAll();

            foreach (var viewsetTemplate in viewsetTemplates)
            {
                // A blank name adds this message and, unless some descriptor has the same
                // LogicalName, also the 'doesn't exist' message below, so one template can yield
                // two violations.
                if (string.IsNullOrWhiteSpace(viewsetTemplate.AssociatedMediaDescriptorName))
                    validationResult.Violations.Add("There is a template that has no descriptor associated.");

                var templateHasMediaType = allExistingMediaBaseDescriptors.Any(mediaBaseDescriptorDto => mediaBaseDescriptorDto.LogicalName == viewsetTemplate.AssociatedMediaDescriptorName);
                if (!templateHasMediaType)
                    validationResult.Violations.Add($"The descriptor '{viewsetTemplate.AssociatedMediaDescriptorName}' doesn't exist.");

                if (viewsetTemplate.ViewBoxes.Count < 1)
                    validationResult.Violations.Add("There is a template that has no viewboxes defined.");

                // Either side below 0.1 fails, so a width of 0.05 is rejected even with a valid
                // height.
                if (viewsetTemplate.TotalSize.Width < 0.1 || viewsetTemplate.TotalSize.Height < 0.1)
                    validationResult.Violations.Add("The total size of a template is invalid.");

                foreach (var viewBox in viewsetTemplate.ViewBoxes)
                {
                    // Templates must not name an image; every view box that does adds its own
                    // message.
                    if (viewBox.AssociatedImageGuid != Guid.Empty)
                        validationResult.Violations.Add("For a viewbox, there is an associated image specified which is invalid for templates.");
                }
            }

            // An empty template collection yields no violations and passes.
            if (validationResult.Violations.Any())
                throw new ArgumentException(string.Join(Environment.NewLine, validationResult.Violations), nameof(viewsetTemplates));
        }
    }
}
