/*
 * Extension methods that validate credential descriptors. The sequence overload checks the
 * sequence itself and then applies the single-descriptor check to each element. That check
 * requires a Windows account descriptor and a non-empty Folder.
 */
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions;
using System.Collections.Generic;

namespace VelnoLin.Business.Provisioning.Model
{
    public static class CredentialDescriptorExtensions
    {
        public static void Assert(this IEnumerable<CredentialDescriptor> credentialDescriptors)
        {
            Assertion.NotNull(credentialDescriptors, () => credentialDescriptors);

            credentialDescriptors.ForEach(d => d.Assert());
        }

        public static void Assert(this CredentialDescriptor credentialDescriptor)
        {
            Assertion.NotNull(credentialDescriptor.WindowsAccountDescriptor, () => credentialDescriptor.WindowsAccountDescriptor);
            Assertion.NotNullOrEmpty(credentialDescriptor.Folder, () => credentialDescriptor.Folder);
        }
    }
}
