using System.ServiceModel;
using VelnoLin.Data.Dto.Viewsets;

namespace VelnoLin.Data.Services.Contracts.Viewsets
{
    /// <summary>
    /// Actions for Viewsets
    /// </summary>
    [ServiceContract]
    public interface IViewsetDataService
    {
        /// <summary>
        /// Gets the Viewset template configuration.
        /// </summary>
        [OperationContract]
        ViewsetTemplateConfiguration GetTemplateConfiguration();

        /// <summary>
        /// Saves the Viewset template configuration.
        /// </summary>
        /// <param name="viewsetTemplateConfiguration">The template configurations</param>
        [OperationContract]
        void SaveTemplateConfiguration(ViewsetTemplateConfiguration viewsetTemplateConfiguration);
    }
}
