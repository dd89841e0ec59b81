/*
 * Checks an IHibernateConfiguration request: first the database descriptor through that type's own
 * Assert, then a non-blank config file path that must exist on disk.
 */
using System.IO;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Validators
{
    public static class HibernateConfigurationValidation
    {
        public static void Assert(this IHibernateConfiguration request)
        {
            Assertion.NotNull(request, () => request);
            request.DatabaseDescriptor.Assert();
            Assertion.NotNullOrWhiteSpace(request.ConfigFile, () => request.ConfigFile);
            // File.Exists returns false rather than raising an error for a missing or inaccessible
            // file.
            Assertion.IsTrue(File.Exists(request.ConfigFile), $"{request.ConfigFile} does not exist.");
        }
    }
}
