/*
 * Validates a Hibernate configuration request, honours cancellation, then has the shared
 * DatabaseDescriptorManager instance save the request's database descriptor into the request's
 * config file.
 */
using System.Threading;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Validators;
using VelnoLin.Infrastructure.DatabaseManagement;

namespace VelnoLin.Business.Provisioning.Operations
{
    public abstract class HibernateConfigurationOperations
    {
        public static void WriteConnectionString(IHibernateConfiguration request, CancellationToken cancellationToken)
        {
            HibernateConfigurationValidation.Assert(request);
            cancellationToken.ThrowIfCancellationRequested();

            DatabaseDescriptorManager.Instance.SaveToConfig(request.DatabaseDescriptor, request.ConfigFile);
        }
    }
}
