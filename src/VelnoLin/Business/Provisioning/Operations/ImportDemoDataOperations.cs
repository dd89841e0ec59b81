using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.ProvisioningSteps;
using VelnoLin.Business.Provisioning.Validators;
using VelnoLin.Infrastructure.Advanced.CertificateManagement;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.Core.Processes;
using VelnoLin.Business.Provisioning.Helper;

namespace VelnoLin.Business.Provisioning.Operations
{
  /// <summary>
  /// This operations class is used to import demo data to an existing installation.
  /// This class is able to perform the following operation:
  /// <list type="bullet">
  /// <item>Import demo data.</item>
  /// </list>
  /// </summary>
  public abstract class ImportDemoDataOperations
  {
    /// <summary>
    ///  Import demo data to the currently installed Sidexis Server.
    /// </summary>
    /// <param name="request">This request object contains all information to import demo data, e.g. the path to the demo data.</param>
    /// <param name="cancellationToken">A token to enable cancellation of this method.</param>
    public static void ImportDemoData(IImportDemoData request, CancellationToken cancellationToken)
    {
      ImportDemoDataValidation.Assert(request);
      cancellationToken.ThrowIfCancellationRequested();

      int? exitCode;
      string errorMessage;
      // Embedded double quotes are backslash-escaped and trailing backslashes are doubled so the
      // folder stays one quoted argument; a null folder yields an empty quoted argument.
      string demoDataFolder = request.DemoDataFolder?.Replace("\"", "\\\"");
      if (demoDataFolder != null)
      {
        demoDataFolder += new string('\\', demoDataFolder.Length - demoDataFolder.TrimEnd('\\').Length);
      }
      string argumentString = $"-provmode \"{demoDataFolder}\" /s";
      exitCode = ProcessHandler.StartProcessAndWait(request.SidexisExe, argumentString, out errorMessage);

      // A null exit code and negative codes count as success here; only a positive code or any
      // error text fails the import.
      if (string.IsNullOrEmpty(errorMessage) && !(exitCode > 0))
      {
        return;
      }

      // The message shows the folder as requested, not the escaped form passed to the process.
      throw new ProvisioningException($"Could not import demo data {request.DemoDataFolder}. ExitCode: {exitCode}. Error message: {errorMessage}");
    }
  }
}
