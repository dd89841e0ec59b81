/*
 * Fetches legacy data from the provisioning service over WCF. Each call builds the endpoint from
 * the "provisioningService" configuration entry, creates a fresh client proxy and calls it once.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Description;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Services.Core;
using VelnoLin.Tools.Communication;
using VelnoLin.Tools.Extensions.Communication.WcfProxy;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Common;
using VelnoLin.Tools.WcfProxy;
using VelnoLin.Services.ProvisioningService.Contracts;

namespace SIDEXISNG.OptMan.Services
{
    internal class ProvisioningServiceProxy
    {        
       public static Response<LegacyDataDescriptor> GetLegacyData()
        {
            try
            {
                var serviceEndpoint = VelnoLin.Tools.WcfProxy
                        .ServiceEndpointFactory.CreateServiceEndpoint<IProvisioningService>("provisioningService");

                var wcfClientProxyGenerator = new WcfClientProxyGenerator(LoggerService.GetInstance());
                var soklient = wcfClientProxyGenerator.Create<IProvisioningService>(new ServiceMetadata<IProvisioningService>(null), serviceEndpoint);

                return soklient.GetLegacyData();
            }
            catch (Exception exception)
            {
                // Any failure, whether in building the endpoint or the proxy or in the call
                // itself, becomes an error response that carries the exception. Callers must
                // therefore check the response instead of catching exceptions.
                return Response<LegacyDataDescriptor>.CreateErrorResponse(exception,
                    "Error on retrieving legacy data.");
            }
        }

    }
}
