/*
 * Describes a demo-data import. The constructor derives both paths: the executable path from the
 * install location, and the Tools\DemoDB folder from the install source. The constructor checks
 * nothing, so a request should pass Assert before a step uses it. Assert requires both derived
 * paths to be non-empty and to exist on disk.
 */
using VelnoLin.Business.Provisioning.Contracts;
using System.IO;
using System.Linq.Expressions;

using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public class ImportDemoDataRequest : IActionRequest, IRequest, IImportDemoData
    {
        public ImportDemoDataRequest(
            string installLocation,
            string installSource)
        {
            // For example, install location C:\App gives C:\App\Sidexis4.exe. Path.Combine throws
            // ArgumentNullException if either argument is null.
            SidexisExe = Path.Combine(installLocation, "Sidexis4.exe");
            DemoDataFolder = Path.Combine(installSource, "Tools", "DemoDB");
        }

        public string DemoDataFolder { get; private set; }

        public string SidexisExe { get; private set; }

        public string ToLogMessageInternal()
        {
            return $"SIDEXIS executable: '{SidexisExe}'. Demo data folder: {DemoDataFolder}";
        }
    }

    public static class ImportDemoDataRequestExtensions
    {
        public static void Assert(this ImportDemoDataRequest request)
        {
            Assertion.NotNullOrEmpty(request.DemoDataFolder, () => request.DemoDataFolder);
            Assertion.NotNullOrEmpty(request.SidexisExe, () => request.SidexisExe);

            // The existence checks come after the emptiness checks. File.Exists and
            // Directory.Exists also return false for missing or malformed paths.
            Assertion.IsTrue(File.Exists(request.SidexisExe), $"{request.SidexisExe} does not exist.");
            Assertion.IsTrue(Directory.Exists(request.DemoDataFolder), $"{request.DemoDataFolder} does not exist.");
        }
    }
}
