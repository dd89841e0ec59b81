/*
 * Gives callers one static method per Provisioning Service operation, and each method returns the
 * service's response or an error response instead of letting an exception escape. Most methods
 * check their request with Assert and then call the private CreateServiceProxy with an explicit
 * root URL. That helper rejects a blank URL, builds the "provisioningService" endpoint from that
 * URL and generates a WCF client proxy using the logger instance. The parameterless helper takes
 * the endpoint from configuration instead. The two methods that take a readUrlFromConfiguration
 * flag pick between these two endpoint sources themselves. Nothing is shared between calls: every
 * invocation builds a fresh endpoint, generator and proxy.
 */
using System;
using System.Linq.Expressions;
using System.ServiceModel.Description;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Services.Core;
using VelnoLin.Services.ProvisioningService.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Communication;
using VelnoLin.Tools.WcfProxy;
using VelnoLin.Tools.Extensions.Communication.WcfProxy;
using VelnoLin.Tools.Extensions.Logging;

namespace VelnoLin.Business.Provisioning.Services
{
    /// <summary>
    /// Provides easy access to the Provisioning Service from all kind of clients applications (desktop, web).
    /// </summary>
    public abstract class ProvisioningServiceProxy
    {
        /// <summary>
        /// Checks that the service answers by mapping its IsAlive result through ToResponse. A
        /// blank URL or a failed call becomes an error response whose message names the URL.
        /// </summary>
        public static Response IsAlive(string dataServicesRootUrl)
        {
            // Left unassigned on purpose: the try and catch branches each assign it exactly once
            // before the single return.
            Response response;
    
            try
            {
                response = CreateServiceProxy(dataServicesRootUrl).IsAlive().ToResponse();
            }
            catch (Exception ex)
            {
                response = Response.CreateErrorResponse(ex, "Error on calling IsAlive method. Provisioning Service URL: '{0}'.", dataServicesRootUrl);
            }

            return response;
        }

        /// <summary>
        /// Passes the service's typed response straight through. There is no request object here,
        /// so the error overload that takes only the exception and message is used.
        /// </summary>
        public static Response<EnvironmentDescriptor> GetEnvironmentInfo(string dataServicesRootUrl)
        {
            try
            {
                return CreateServiceProxy(dataServicesRootUrl).GetEnvironmentInfo();
            }
            catch (Exception ex)
            {
                return Response<EnvironmentDescriptor>.CreateErrorResponse(ex, "Error on retrieving environment info. Provisioning Service URL: '{0}'.",
                    dataServicesRootUrl);
            }
        }

        /// <summary>
        /// Get stations (environment) status descriptor.
        /// </summary>
        /// <param name="dataServicesRootUrl">Provisioning web service entry point.</param>
        /// <param name="readUrlFromConfiguration">if set to <c>true</c> the service entry point will be read from config.</param>
        /// <param name="request">The request.</param>
        public static Response<EnvironmentStatusDescriptor> GetEnvironmentStatusDescriptor(string dataServicesRootUrl, bool readUrlFromConfiguration, GetEnvironmentStatusDescriptorRequest request)
        {
            try
            {
                // Validating the request first means an invalid request fails before any endpoint
                // or proxy is built. Because this runs inside the try, the failure comes back as
                // an error response that carries the request.
                request.Assert();

                // The explicit URL is checked only when it will be used. When the flag is true,
                // dataServicesRootUrl may be null or blank and only appears in the error message.
                if (!readUrlFromConfiguration)
                {
                    Assertion.NotNullOrWhiteSpace(dataServicesRootUrl, () => dataServicesRootUrl);
                }

                // The configuration branch passes just the endpoint name, while the other branch
                // combines the root URL with the same name. For example, flag true means any URL
                // argument is ignored.
                var serviceEndpoint = readUrlFromConfiguration
                    ? ServiceEndpointFactory.CreateServiceEndpoint<IProvisioningService>("provisioningService")
                    : ServiceEndpointFactory.CreateServiceEndpoint<IProvisioningService>(dataServicesRootUrl, "provisioningService");

                // Builds the proxy the same way the private helpers do, but for whichever endpoint
                // was chosen above. A change to proxy setup must be repeated here, in the
                // environment-status Save, and in both helpers.
                var wcfClientProxyGenerator = new WcfClientProxyGenerator(LoggerService.GetInstance());

                IProvisioningService provisioningService = wcfClientProxyGenerator.Create(new ServiceMetadata<IProvisioningService>(null), serviceEndpoint);

                return provisioningService.GetEnvironmentStatusDescriptor(request);
            }
            catch (Exception exception)
            {
                // The message records both the URL and the flag, so a failure can be traced to the
                // endpoint source that was actually used.
                return Response<EnvironmentStatusDescriptor>.CreateErrorResponse(exception, request, "Error on retrieving environment status descriptor. Provisioning Service URL: '{0}'. Read URL from configuration: '{1}'.",
                    dataServicesRootUrl, readUrlFromConfiguration);
            }
        }

        /// <summary>
        /// Gets the server initial job. Should be used when we install on server machine.
        /// </summary>
        /// <param name="dataServicesRootUrl">Provisioning root URL.</param>
        /// <param name="packageId">The package identifier.</param>
        /// <param name="versionId">The version identifier.</param>
        public static Response<ProvisioningJobDescriptor> GetServerInitialJob(string dataServicesRootUrl, Guid packageId, Guid versionId)
        {
            // Like the other public methods, a failed request assertion, a blank URL or a service
            // fault reaches the caller as an error response, via the request overload.
            var request = new GetServerProvisioningJobRequest(packageId, versionId);

            return GetServerInitialJob(dataServicesRootUrl, request);
        }

        /// <summary>
        /// Gets the CusDesktop/server initial job. 
        /// </summary>
        /// <param name="dataServicesRootUrl">The data services root URL.</param>
        /// <param name="request">The request.</param>
        public static Response<ProvisioningJobDescriptor> GetServerInitialJob(string dataServicesRootUrl, GetServerProvisioningJobRequest request)
        {
            try
            {
                // Runs inside the try, so an invalid request yields a ProvisioningJobDescriptor
                // error response rather than an exception.
                request.Assert();

                // The helper rejects a blank dataServicesRootUrl here. That rejection also lands
                // in the catch below, with the request attached.
                return CreateServiceProxy(dataServicesRootUrl).GetServerInitialJob(request);
            }
            catch (Exception exception)
            {
                return Response<ProvisioningJobDescriptor>.CreateErrorResponse(exception, request, "Error on retrieving server provisioning job data. Provisioning Service URL: '{0}'.",
                    dataServicesRootUrl);
            }
        }

        /// <summary>
        /// Gets the server initial job. Should be used when we install on server machine.
        /// </summary>
        /// <param name="request">The request.</param>
        public static Response<ProvisioningJobDescriptor> GetServerInitialJob(GetServerProvisioningJobRequest request)
        {
            try
            {
                // Same validation as the URL overload. The only difference is where the endpoint
                // comes from.
                request.Assert();

                // The parameterless helper reads the endpoint from configuration, so no URL is
                // checked or needed.
                return CreateServiceProxy().GetServerInitialJob(request);
            }
            catch (Exception exception)
            {
                // The message has no placeholder because no URL is known at this point. The
                // configured endpoint is not included.
                return Response<ProvisioningJobDescriptor>.CreateErrorResponse(exception, request, "Error on retrieving server provisioning job data. Base Provisioning Service URL");
            }
        }

        /// <summary>
        /// Gets the CusDesktop initial job. Should be used when we install on local machine.
        /// </summary>
        /// <param name="dataServicesRootUrl">The data services root URL.</param>
        /// <param name="request">The request.</param>
        public static Response<ProvisioningJobDescriptor> GetClientInitialJob(string dataServicesRootUrl, GetClientProvisioningJobRequest request)
        {
            // Follows the same assert, proxy and call sequence as the server job overload, but
            // sends a client job request.
            try
            {
                request.Assert();

                return CreateServiceProxy(dataServicesRootUrl).GetClientInitialJob(request);
            }
            catch (Exception exception)
            {
                return Response<ProvisioningJobDescriptor>.CreateErrorResponse(exception, request, "Error on retrieving client provisioning job data. Provisioning Service URL: '{0}'.",
                    dataServicesRootUrl);
            }
        }

        /// <summary>
        /// The compiler chooses this Save by the SaveProvisioningJobRequest type. The
        /// environment-status Save has a different signature that includes the flag.
        /// </summary>
        public static Response Save(string dataServicesRootUrl, SaveProvisioningJobRequest request)
        {
            Response response;
    
            try
            {
                request.Assert();

                // The service's response is returned as is, whether it reports success or failure.
                // Only exceptions are converted below.
                response = CreateServiceProxy(dataServicesRootUrl).SaveProvisioningJobDescriptor(request);
            }
            catch (Exception ex)
            {
                response = Response.CreateErrorResponse(ex, request, "Error on saving provisioning job. Provisioning Service URL: '{0}'.",
                    dataServicesRootUrl);
            }

            return response;
        }

        /// <summary>
        /// Save the environment (stations) status descriptor to the central provisioning database.
        /// </summary>
        /// <param name="dataServicesRootUrl">Provisioning web service entry point.</param>
        /// <param name="readUrlFromConfiguration">if set to <c>true</c> the service entry point will be read from config.</param>
        /// <param name="request">The request.</param>
        public static Response Save(string dataServicesRootUrl, bool readUrlFromConfiguration, SaveEnvironmentStatusDescriptorRequest request)
        {
            // Handles endpoints the same way as GetEnvironmentStatusDescriptor: assert the
            // request, check the URL only when it is used, then pick the endpoint source from the
            // flag.
            try
            {
                request.Assert();

                if (!readUrlFromConfiguration)
                {
                    // Skipped when the configuration endpoint is chosen, so an empty URL is
                    // allowed in that case.
                    Assertion.NotNullOrWhiteSpace(dataServicesRootUrl, () => dataServicesRootUrl);
                }

                // Flag true uses the configured "provisioningService" endpoint. Flag false builds
                // that endpoint under dataServicesRootUrl.
                var serviceEndpoint = readUrlFromConfiguration
                    ? ServiceEndpointFactory.CreateServiceEndpoint<IProvisioningService>("provisioningService")
                    : ServiceEndpointFactory.CreateServiceEndpoint<IProvisioningService>(dataServicesRootUrl, "provisioningService");

                var wcfClientProxyGenerator = new WcfClientProxyGenerator(LoggerService.GetInstance());

                IProvisioningService provisioningService = wcfClientProxyGenerator.Create(new ServiceMetadata<IProvisioningService>(null), serviceEndpoint);

                return provisioningService.SaveEnvironmentStatusDescriptor(request);
            }
            catch (Exception exception)
            {
                // The message includes both the URL and the flag, as the matching Get method's
                // does.
                return Response.CreateErrorResponse(exception, request, "Error on saving the environment status descriptor. Provisioning Service URL: '{0}'. Read URL from configuration: '{1}'.", 
                    dataServicesRootUrl, readUrlFromConfiguration);
            }
        }

        /// <summary>
        /// Deleting follows the same assert, proxy and call sequence as Save. A blank URL or a
        /// service exception becomes an error response carrying the request.
        /// </summary>
        public static Response Delete(string dataServicesRootUrl, DeleteProvisioningJobRequest request)
        {
            Response response;
    
            try
            {
                request.Assert();

                response = CreateServiceProxy(dataServicesRootUrl).DeleteProvisioningJobDescriptor(request);
            }
            catch (Exception ex)
            {
                response = Response.CreateErrorResponse(ex, request, "Error on deleting provisioning job. Provisioning Service URL: '{0}'.",
                    dataServicesRootUrl);
            }

            return response;
        }

        /// <summary>
        /// Takes no request, so only the URL is validated through the helper. The error overload
        /// without a request is used.
        /// </summary>
        public static Response<LegacyDataDescriptor> GetLegacyData(string dataServicesRootUrl)
        {
            try
            {
                return CreateServiceProxy(dataServicesRootUrl).GetLegacyData();
            }
            catch (Exception ex)
            {
                return Response<LegacyDataDescriptor>.CreateErrorResponse(ex, "Error on get legacy data. Provisioning Service URL: '{0}'.",
                    dataServicesRootUrl);
            }
        }

        /// <summary>
        /// Validates the registration request before contacting the service. The service's own
        /// response is returned when no exception occurs.
        /// </summary>
        public static Response RegisterLegacyStation(string dataServicesRootUrl, RegisterLegacyStationRequest request)
        {
            Response response;
    
            try
            {
                request.Assert();

                response = CreateServiceProxy(dataServicesRootUrl).RegisterLegacyStation(request);
            }
            catch (Exception ex)
            {
                response = Response.CreateErrorResponse(ex, request, "Error on register legacy station. Provisioning Service URL: '{0}'.", dataServicesRootUrl);
            }

            return response;
        }

        /// <summary>
        /// Mirrors RegisterLegacyStation with an unregister request. Failures carry the request and
        /// URL in the error response.
        /// </summary>
        public static Response UnregisterLegacyStation(string dataServicesRootUrl, UnregisterLegacyStationRequest request)
        {
            Response response;
    
            try
            {
                request.Assert();

                response = CreateServiceProxy(dataServicesRootUrl).UnregisterLegacyStation(request);
            }
            catch (Exception ex)
            {
                response = Response.CreateErrorResponse(ex, request, "Error on unregister legacy station. Provisioning Service URL: '{0}'.", dataServicesRootUrl);
            }

            return response;
        }

        #region Private methods

        /// <summary>
        /// Builds a new proxy for an explicit root URL. All URL-based public methods rely on it to
        /// reject blank URLs before any endpoint is created.
        /// </summary>
        private static IProvisioningService CreateServiceProxy(string dataServicesRootUrl)
        {
            // A null, empty or whitespace URL fails here. The caller's catch block turns that
            // failure into an error response.
            Assertion.NotNullOrWhiteSpace(dataServicesRootUrl, () => dataServicesRootUrl);

            // Combines the root URL with the fixed "provisioningService" endpoint name. The
            // configuration-based helper uses the same name.
            var serviceEndpoint = ServiceEndpointFactory.CreateServiceEndpoint<IProvisioningService>(dataServicesRootUrl, "provisioningService");
            // A new generator is created on each call with the shared logger instance. Nothing is
            // cached between calls.
            var wcfClientProxyGenerator = new WcfClientProxyGenerator(LoggerService.GetInstance());
            return wcfClientProxyGenerator.Create(new ServiceMetadata<IProvisioningService>(null), serviceEndpoint);
        }

        /// <summary>
        /// Builds a proxy whose endpoint is read from configuration under "provisioningService". No
        /// URL argument exists, so nothing is asserted.
        /// </summary>
        private static IProvisioningService CreateServiceProxy()
        {
            var serviceEndpoint = ServiceEndpointFactory.CreateServiceEndpoint<IProvisioningService>("provisioningService");

            var wcfClientProxyGenerator = new WcfClientProxyGenerator(LoggerService.GetInstance());

            return wcfClientProxyGenerator.Create(new ServiceMetadata<IProvisioningService>(null), serviceEndpoint);
        }
        #endregion
    }
}
