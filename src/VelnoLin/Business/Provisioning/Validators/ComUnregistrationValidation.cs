/*
 * Checks a COM unregistration request: its batch file path must be non-blank, and the file must
 * exist on disk.
 */
using System.IO;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.Validators
{
    public static class ComUnregistrationValidation
    {
        public static void Assert(this ISidexisXgComUnregistration request)
        {
            Assertion.NotNullOrWhiteSpace(request.BatchFile, () => request.BatchFile);
            // This consults the file system when it runs, so the result depends on the machine
            // doing the validation.
            Assertion.IsTrue(File.Exists(request.BatchFile), request.BatchFile + " does not exist.");
        }
    }
}
