using System.Runtime.InteropServices;

namespace VelnoLin.Tools.Extensions.Memory.Native
{
    /// <summary>
    /// The Windows calls that the memory queries make.
    /// </summary>
    internal static class WinApiHelper
    {
        /// <summary>
        /// Fills <paramref name="buffer"/> with the machine's memory status; its Length must be set
        /// to the size of the structure before the call.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool GlobalMemoryStatusEx([In, Out] MEMORYSTATUSEX buffer);
    }
}
