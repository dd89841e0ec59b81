/*
 * Loads and saves the whole set of viewset templates as one configuration collection.
 */
using VelnoLin.Data.Dto.Viewsets;
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.Viewset
{
    public interface IViewsetTemplateService
    {
        IReadOnlyCollection<ViewsetTemplateDto> GetTemplateConfiguration();
        void SaveTemplateConfiguration(IReadOnlyCollection<ViewsetTemplateDto> templates);
    }
}
