/*
 * Validates a file-and-folder permission request: the request and both descriptor collections must
 * be non-null, then each folder descriptor and then each file descriptor runs its own Assert.
 */
namespace VelnoLin.Business.Provisioning.Validators
{
    using Contracts;
    using Model;
    using VelnoLin.Infrastructure.Core;
    using VelnoLin.Infrastructure.Core.Assertions;

    public static class FolderPermissionValidation
    {
        public static void Assert(this IFileAndFolderPermission request)
        {
            Assertion.NotNull(request, () => request);

            Assertion.NotNull(request.FolderCredentialDescriptors, () => request.FolderCredentialDescriptors);

            Assertion.NotNull(request.FileCredentialDescriptors, () => request.FileCredentialDescriptors);

            // The null checks above come first so ForEach is never called on a null collection.
            request.FolderCredentialDescriptors.ForEach(descriptor => descriptor.Assert());

            request.FileCredentialDescriptors.ForEach(descriptor => descriptor.Assert());
        }
    }
}
