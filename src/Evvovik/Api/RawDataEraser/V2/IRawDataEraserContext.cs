/*
 * Bundles the patient, media summary, namespace, metadata and logging facades that a plugin
 * factory passes to the eraser it builds.
 */
namespace Evvovik.Api.RawDataEraser.V2 {

    public interface IRawDataEraserContext {
        IPatientManagerFacade PatientManager { get; }
        IMediaSummaryGatewayFacade MediaSummaryGateway { get; }
        INamespaceLocatorFacade NamespaceRepository { get; }
        IMetadataFacade MetadataFacade { get; }
        ILoggerFacade LoggerService { get; }
    }
}
