/*
 * Checks an MSI-run request before use. The request must be non-null, its path must be non-blank
 * and point to an existing file, and its arguments must be non-null.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.Exceptions;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace VelnoLin.Business.Provisioning.Validators
{
    [ExcludeFromCodeCoverage]
    public static class RunMsiValidation
    {
        public static void Assert(this IRunMsi request)
        {
            Assertion.NotNull(request,
                () => request);

            Assertion.NotNullOrWhiteSpace(request.MsiPath,
                () => request.MsiPath);

            // This runs after the blank check, so File.Exists gets a real path; the path fills the
            // {0} placeholder in the message.
            Assertion.IsTrue(File.Exists(request.MsiPath), "{0} not found", new object[] { request.MsiPath });

            Assertion.NotNull(request.MsiArguments,
                () => request.MsiArguments);
        }
    }
}
