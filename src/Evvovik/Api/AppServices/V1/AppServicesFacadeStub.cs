using System.ComponentModel.DataAnnotations;
using VelnoLin.Common;
using VelnoLin.Services.Core;
using VelnoLin.Tools.Extensions.Communication;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.ServiceDiscovery;
using Evvovik.Api.AppServices.V1.Discovery;
using Evvovik.Api.AppServices.V1.HiddenFeatures;
using Evvovik.Api.AppServices.V1.Media;
using Evvovik.Api.AppServices.V1.Patients;

namespace Evvovik.Api.AppServices.V1
{
    /// <summary>
    /// Contains important bootstrapping logic for the app services
    /// </summary>
    [FenterixFacadeContext(ModuleExecutionContext.MainEntryPoint)]
    internal class AppServicesFacadeStub : FenterixFacadeStub
    {
        /// <summary>
        /// Called by the web api side once it's time to bootstrap your module
        /// </summary>
        public override void RegisterComponents(IFenterixContainer container)
        {
            // Each controller is registered with the container per request and then handed to the
            // Web API host, so every HTTP request gets its own controller instance.
            var registrar = container.Resolve<IWebApiRegistrar>();            

            // Registration with the container comes before hosting so the host can resolve the
            // controller and its constructor dependencies.
            container.Fluent(c => c.RegisterType<PatientServiceImplementation>().PerRequest());
            registrar.RegisterWebApiHost<PatientServiceImplementation>();
            
            container.Fluent(c => c.RegisterType<MediaServiceImplementation>().PerRequest());
            registrar.RegisterWebApiHost<MediaServiceImplementation>();

            container.Fluent(c => c.RegisterType<InternalFeaturesController>().PerRequest());
            registrar  .RegisterWebApiHost<InternalFeaturesController>();

            container.Fluent(c => c.RegisterType<EntryPointController>().PerRequest());
            registrar.RegisterWebApiHost<EntryPointController>();

            // Publishes this module's service info to discovery, next to the four hosted
            // controllers.
            container.RegisterDiscoveryServiceEndpoint<AppServiceV1ServiceInfo>(); 
        }

        /// <summary>
        /// Called by the web api side once it's time to initialize your module
        /// </summary>
        public override void InitializeFacadeConsumers(IFenterixContainer container)
        {
        }
    }
}
