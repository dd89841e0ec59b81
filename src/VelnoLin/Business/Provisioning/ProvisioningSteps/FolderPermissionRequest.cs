/*
 * Holds the inputs for a folder-permission step: a credential descriptor plus two flags that stay
 * false unless the caller passes true. The Assert extension validates a request before use, first
 * checking the request for null and then passing the descriptor to
 * CredentialDescriptorExtensions.Assert.
 */
using System.Linq.Expressions;

using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public static class FolderPermissionRequestExtensions
    {
        public static void Assert(this FolderPermissionRequest permissionRequest)
        {
            Assertion.NotNull(permissionRequest, () => permissionRequest);
            // This runs only after the null check above, because reading CredentialDescriptor from
            // a null request would throw a NullReferenceException.
            CredentialDescriptorExtensions.Assert(permissionRequest.CredentialDescriptor);
        }
    }

    public class FolderPermissionRequest : IActionRequest, IRequest
    {
        public FolderPermissionRequest(CredentialDescriptor credentialDescriptor, bool createFolderIfNotExists = false, bool shouldFixInheritance = false)
        {
            CredentialDescriptor = credentialDescriptor;
            CreateFolderIfNotExists = createFolderIfNotExists;
            ShouldFixInheritance = shouldFixInheritance;
        }

        public CredentialDescriptor CredentialDescriptor { get; }

        public bool CreateFolderIfNotExists { get; }

        public bool ShouldFixInheritance { get; }

        /// <summary>
        /// Builds one log line. The descriptor prints through its own ToString, and the flags print
        /// as True or False inside quotes.
        /// </summary>
        public string ToLogMessageInternal()
        {
            return $"Credential descriptor: {this.CredentialDescriptor} " +
                   $"Create folder flag: '{this.CreateFolderIfNotExists}', ShouldFixInheritance: '{this.ShouldFixInheritance}'.";
        }
    }
}
