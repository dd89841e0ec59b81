/*
 * Registers this module's services in the container for the Server role. It binds each API facade
 * interface to its wrapper and publishes RawDataEraserServiceHost as the rawDataEraser service.
 */
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts.Extensions;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Api.RawDataEraser.V2;
using Evvovik.RawDataEraser.ServiceContracts;
using Evvovik.RawDataEraser.ServiceImplementation.Internal.V2;

namespace Evvovik.RawDataEraser.ServiceImplementation
{
  [FenterixModule(ModuleName = "Evvovik.RawDataEraser.ServiceImplementation",IncludeInRoles = "Server")]
  public class Module : FenterixModuleBase
  {
    public override void OnPreInitialization(VelnoLin.Tools.Extensions.Container.Contracts.IFenterixContainer container)
    {
      // Registered through a factory so that the ILoggerService is resolved from the container and
      // a logger named RawDataEraserContext is passed in.
      container.Fluent(c =>
        c.Register(() =>
          new LoggerFacade(container.Resolve<VelnoLin.Tools.Extensions.Logging.Contracts.ILoggerService>().GetLogger("RawDataEraserContext")))
          .SetRole<ILoggerFacade>());
      container.Register<IPatientManagerFacade, PatientManagerFacade>();
      container.Register<IMediaSummaryGatewayFacade, MediaSummaryGatewayFacade>();
      container.Register<INamespaceLocatorFacade, NamespaceLocatorFacade>();
      container.Register<IMetadataFacade, MetadataFacade>();
      // The host is registered under the name rawDataEraser for IRawDataEraserService.
      container.RegisterHost<IRawDataEraserService, RawDataEraserServiceHost>("rawDataEraser");
    }


  }
}
