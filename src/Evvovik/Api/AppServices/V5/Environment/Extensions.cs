/*
 * Maps provisioning job items to the ClientInformation objects the API returns, copying the id as
 * a string, the version, and the target as the host name.
 */
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using Evvovik.Api.AppServices.V5.Types.Environment;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Api.AppServices.V5.Environment
{
    public static class Extensions
    {
        public static IEnumerable<ClientInformation> ToAppServiceDto(this IEnumerable<ProvisioningJobItem> clientProvisioningJobItems)
        {
            // Select is lazy, so the mapping runs only when the caller enumerates the result, for
            // example with ToArray.
            return clientProvisioningJobItems.Select(jobItem => new ClientInformation { Id = jobItem.Id.ToString(), Version = jobItem.Version, HostName = jobItem.Target });
        }
    }
}
