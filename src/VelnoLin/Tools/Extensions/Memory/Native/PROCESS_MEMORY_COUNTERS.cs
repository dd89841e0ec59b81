/*
 * Sequential interop layout of the PSAPI process memory counters, with every field an unsigned
 * 32-bit value.
 */
namespace VelnoLin.Tools.Extensions.Memory.Native
{
    using System.Runtime.InteropServices;

    #pragma warning disable 1591

    /// <summary>
    /// Size = 44 matches the eleven uint fields: 11 × 4 bytes = 44, with no padding because each
    /// field is a uint.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 44)]
    internal struct PROCESS_MEMORY_COUNTERS
    {
        public uint cb;
        public uint PageFaultCount;
        public uint PeakWorkingSetSize;
        public uint WorkingSetSize;
        public uint QuotaPeakPagedPoolUsage;
        public uint QuotaPagedPoolUsage;
        public uint QuotaPeakNonPagedPoolUsage;
        public uint QuotaNonPagedPoolUsage;
        public uint PagefileUsage;
        public uint PeakPagefileUsage;
        public uint PrivateUsage;
    }
}
