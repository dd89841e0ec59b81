/*
 * Reports total, reserved-work and free memory as ulong values and tests whether a requested byte
 * count is available.
 */
namespace VelnoLin.Tools.Extensions.Memory.Contracts
{
    public interface IMemoryInfo
    {
        ulong TotalPhysicalMemory { get; }

        ulong ReserveWorkMemoryInBytes { get; }

        ulong FreeMemoryInBytes { get; }
        
        bool IsMemoryAvailable(ulong sizeInByte);
    }
}
