using System;

namespace VelnoLin.Infrastructure.Core
{
    /// <summary>
    /// Folders of the running system.
    /// </summary>
    public static class SystemEnvironment
    {
        /// <summary>
        /// The Windows system folder (e.g. C:\Windows\System32).
        /// </summary>
        public static string SystemFolder => Environment.GetFolderPath(Environment.SpecialFolder.System);
    }
}
