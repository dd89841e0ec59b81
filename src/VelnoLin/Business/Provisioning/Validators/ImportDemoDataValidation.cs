/*
 * Checks a demo-data import request: both paths must be non-empty, and they must exist on disk as
 * a file and a folder.
 */
using System.IO;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.Validators
{
    public static class ImportDemoDataValidation
    {
        public static void Assert(this IImportDemoData request)
        {
            Assertion.NotNullOrEmpty(request.DemoDataFolder, () => request.DemoDataFolder);
            Assertion.NotNullOrEmpty(request.SidexisExe, () => request.SidexisExe);
            // Existence is tested against the file system at the moment of the call, so a relative
            // path resolves from the process's working directory.
            Assertion.IsTrue(File.Exists(request.SidexisExe), $"{request.SidexisExe} does not exist.");
            Assertion.IsTrue(Directory.Exists(request.DemoDataFolder), $"{request.DemoDataFolder} does not exist.");
        }
    }
}
