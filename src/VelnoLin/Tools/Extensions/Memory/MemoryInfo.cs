/*
 * Estimates how much memory the process may still use. The constructor fixes a total physical
 * memory figure once. Each read of FreeMemoryInBytes subtracts the process's current private bytes
 * and a fixed reserve from that total. IsMemoryAvailable compares the result with a requested size
 * and, if the first check fails, forces a full garbage collection before checking a second time.
 */
using System;
using System.Diagnostics;
using VelnoLin.Tools.Extensions.Memory.Contracts;
using VelnoLin.Tools.Extensions.Memory.Native;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Tools.Extensions.Memory
{
    public class MemoryInfo : IMemoryInfo
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Fixed at construction, so later changes to installed memory are not seen.
        /// </summary>
        private readonly ulong _totalPhysicalMemory;

        public MemoryInfo(ILoggerService loggerService)
        {
            _logger = loggerService.GetLogger(typeof(MemoryInfo));

            var mem = new MEMORYSTATUSEX();
            // The structure's constructor presets its Length. If the native query reports failure,
            // the fallback total below is used instead.
            if (WinApiHelper.GlobalMemoryStatusEx(mem))
            {
                _totalPhysicalMemory = mem.TotalPhys;
            }
            else
            {
                _totalPhysicalMemory = 17179869184ul; //16GB
            }

            if (!Environment.Is64BitProcess)
            {
                // A 32-bit process cannot address a large machine's full memory, so the total is
                // capped here even when the query succeeded.
                _totalPhysicalMemory = Math.Min(_totalPhysicalMemory, 1288490188ul); //1.2GB
            }
        }

        public ulong TotalPhysicalMemory => _totalPhysicalMemory;

        public ulong ReserveWorkMemoryInBytes
        {
            get
            {
                if (Environment.Is64BitProcess)
                {
                    return 536870912ul; //0.5Gb
                }
                        
                return 268435456ul; //0.25Gb

            }
        }

        public ulong FreeMemoryInBytes
        {
            get
            {                
                var process = Process.GetCurrentProcess();
                // Example: 16 GB total, 2 GB private and a 0.5 GB reserve leave 13.5 GB. The
                // subtraction is done in signed longs, so an overdrawn result is clamped to 0
                // instead of wrapping.
                var usedMemoryInBytes = process.PrivateMemorySize64;

                                     //total - app - reserve
                return (ulong)Math.Max((long)_totalPhysicalMemory - usedMemoryInBytes - (long)ReserveWorkMemoryInBytes, 0);
            }
        }

        public bool IsMemoryAvailable(ulong sizeInByte)
        {
            if (FreeMemoryInBytes > sizeInByte) return true;

            _logger.InfoFormat("First check for available memory faild. Free: {0}. Required: {1} ", FreeMemoryInBytes, sizeInByte);
            // Collect, run finalizers, then collect again, so objects released by finalizers are
            // reclaimed before the second check.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();            
            
            _logger.InfoFormat("Memory state after GC. Free: {0}. Required: {1} ", FreeMemoryInBytes, sizeInByte);

            if (FreeMemoryInBytes > sizeInByte) return true;

            return false;
        }
    }
}
