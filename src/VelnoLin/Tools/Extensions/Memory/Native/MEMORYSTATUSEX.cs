/*
 * Managed mirror of the Win32 MEMORYSTATUSEX structure, laid out sequentially so its fields line
 * up with the native order.
 */
using System.Runtime.InteropServices;

namespace VelnoLin.Tools.Extensions.Memory.Native
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal class MEMORYSTATUSEX
    {
        public uint Length;
        public uint MemoryLoad;
        public ulong TotalPhys;
        public ulong AvailPhys;
        public ulong TotalPageFile;
        public ulong AvailPageFile;
        public ulong TotalVirtual;
        public ulong AvailVirtual;
        public ulong AvailExtendedVirtual;
        public MEMORYSTATUSEX()
        {
            // GlobalMemoryStatusEx requires Length to hold the structure's size before the call.
            Length = (uint)Marshal.SizeOf(typeof(MEMORYSTATUSEX));
        }
    }
}
