/*
 * Checks that a legacy configuration file request points at real locations on disk: the install
 * and pdata paths must be existing directories, and the three ini template paths must be existing
 * files.
 */
namespace VelnoLin.Business.Provisioning.Validators
{
    using System.IO;
    using Contracts;
    using VelnoLin.Infrastructure.Core.Assertions;

    public static class LegacyConfigurationFileValidation
    {
        public static void Assert(this ILegacyConfigurationFile request)
        {
            Assertion.NotNull(request, () => request);

            Assertion.NotNull(request, () => request.InstallLocation);
            // Each IsTrue message names the path it tested, so a failure shows which location is
            // missing.
            Assertion.IsTrue(Directory.Exists(request.InstallLocation), $"{request.InstallLocation} does not exist.");

            Assertion.NotNull(request, () => request.PdataPath);
            Assertion.IsTrue(Directory.Exists(request.PdataPath), $"{request.PdataPath} does not exist.");

            Assertion.NotNull(request, () => request.FilePathXabIniTemplate);
            // File.Exists returns false for a directory, so a folder at a template path fails this
            // check.
            Assertion.IsTrue(File.Exists(request.FilePathXabIniTemplate), $"{request.FilePathXabIniTemplate} does not exist.");

            Assertion.NotNull(request, () => request.FilePathSiFileDBIniTemplate);
            Assertion.IsTrue(File.Exists(request.FilePathSiFileDBIniTemplate), $"{request.FilePathSiFileDBIniTemplate} does not exist.");

            Assertion.NotNull(request, () => request.FilePathSidexisIniTemplate);
            Assertion.IsTrue(File.Exists(request.FilePathSidexisIniTemplate), $"{request.FilePathSidexisIniTemplate} does not exist.");
        }
    }
}
