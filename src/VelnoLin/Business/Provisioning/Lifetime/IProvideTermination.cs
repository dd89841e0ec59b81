using VelnoLin.Infrastructure.Core.Processes;

namespace VelnoLin.Business.Provisioning.Lifetime
{
    /// <summary>
    /// This interface helps to trigger brutal terminations of running executable binaries, which usually is not
    /// recommended from the operation system everything is running on.
    /// 
    /// Brutal termination is sometimes required in order to achieve reasonable and fast termination results i.e. within installation procedures for 
    /// 3rd party native applications, which possibly do not provide the required quitting mechanisms / native APIs to do so.
    /// </summary>
    public interface IProvideTermination
    {
        /// <summary>
        /// Terminates the running application.
        /// </summary>
        void Terminate();

        /// <summary>
        /// Terminates the running application.
        /// </summary>
        /// <param name="exitCode">The exit code used to consume within return value.</param>
        void Terminate(ProcessExitCode exitCode);
    }
}
