using System.Management;
using System.Reflection;

namespace VelnoLin.Infrastructure.Core
{
    /// <summary>Enumeration ProcessorArchitecture.</summary>
    public enum ProcessorArchitecture
    {
        /// <summary>The x86</summary>
        X86 = 0,
        /// <summary>The x64</summary>
        X64 = 1
    }
}
