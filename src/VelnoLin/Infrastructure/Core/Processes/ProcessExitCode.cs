namespace VelnoLin.Infrastructure.Core.Processes
{
    /// <summary>Enumeration ProcessExitCode.</summary>
    public enum ProcessExitCode
    {
        /// <summary>The ok (used when process exit code is 0)</summary>
        Ok = 0,

        /// <summary>The warning (used when process exit code is 1)</summary>
        Warning = 1,

        /// <summary>The error (used when process exit code is 2)</summary>
        Error = 2
    }
}
