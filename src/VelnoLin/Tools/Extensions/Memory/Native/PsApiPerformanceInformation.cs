/*
 * Mirrors the Win32 PERFORMANCE_INFORMATION structure; the nint fields take the pointer size of
 * the process, so the layout differs between 32-bit and 64-bit.
 */
namespace VelnoLin.Tools.Extensions.Memory.Native
{
    #pragma warning disable 1591

    struct PsApiPerformanceInformation
    {
        public int Size;
        public nint CommitTotal;
        public nint CommitLimit;
        public nint CommitPeak;
        public nint PhysicalTotal;
        public nint PhysicalAvailable;
        public nint SystemCache;
        public nint KernelTotal;
        public nint KernelPaged;
        public nint KernelNonPaged;
        /// <summary>
        /// In the Win32 definition, the commit, physical, cache and kernel counts are in pages, so
        /// multiply them by PageSize to get bytes.
        /// </summary>
        public nint PageSize;
        public int HandlesCount;
        public int ProcessCount;
        public int ThreadCount;
    }
}
