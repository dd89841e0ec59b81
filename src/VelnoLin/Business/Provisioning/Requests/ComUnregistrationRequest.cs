/*
 * Immutable request that hands an action step a batch file, the directory to run it from and an
 * install location, exposing them read-only through its contract interface and building its log
 * line with the shared log message extensions.
 */
namespace VelnoLin.Business.Provisioning.Requests;

using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;

public class ComUnregistrationRequest :
    IActionRequest,
    ISidexisXgComUnregistration
{
    private readonly string batchFile;
    private readonly string installLocationXg;
    private readonly string workingDirectory;

    /// <summary>
    /// All three parameters are strings, so a positional call with the values swapped still
    /// compiles; keep the order batch file, working directory, install location.
    /// </summary>
    public ComUnregistrationRequest(string batchFile, string workingDirectory, string installLocationXg)
    {
        this.batchFile = batchFile;
        this.workingDirectory = workingDirectory;
        this.installLocationXg = installLocationXg;
    }

    public string BatchFile => this.batchFile;

    public string WorkingDirectory => this.workingDirectory;

    public string InstallLocationXg => this.installLocationXg;

    public string ToLogMessageInternal()
    {
        // The cast fixes the argument's compile-time type, so the compiler binds the overload that
        // accepts the contract interface.
        return LogMessageExtensions.ToLogMessageInternal((ISidexisXgComUnregistration)this);
    }
}
