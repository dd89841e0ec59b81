/*
 * Bundles the five facades used by the raw data eraser into one context object, which is filled
 * once through the constructor and read through its properties.
 */
using Evvovik.Api.RawDataEraser.V2;

namespace Evvovik.RawDataEraser.ServiceImplementation.Internal.V2
{
    internal class RawDataEraserContext : IRawDataEraserContext
    {
        public RawDataEraserContext(IPatientManagerFacade patientManager,
        IMediaSummaryGatewayFacade mediaSummaryGateway,
        INamespaceLocatorFacade namespaceLocator,
        ILoggerFacade loggerService,
        IMetadataFacade metadataFacade)
        {
            MetadataFacade = metadataFacade;
            PatientManager = patientManager;
            MediaSummaryGateway = mediaSummaryGateway;
            // The namespaceLocator argument is exposed under the property name
            // NamespaceRepository.
            NamespaceRepository = namespaceLocator;
            LoggerService = loggerService;
        }

       /// <summary>
       /// The private setters are only assigned in the constructor, which stores arguments as
       /// given, nulls included.
       /// </summary>
       public IPatientManagerFacade PatientManager { get; private set; }
       public IMediaSummaryGatewayFacade MediaSummaryGateway { get; private set; }
       public INamespaceLocatorFacade NamespaceRepository { get; private set; }
       public IMetadataFacade MetadataFacade { get; private set; }
       public ILoggerFacade LoggerService { get; private set; }
    }
}
