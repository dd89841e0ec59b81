using System;
using System.Runtime.InteropServices;

namespace VelnoLin.Infrastructure.Core.Processes
{
    public abstract class Win32WtsApiHelper
    {
        [DllImport("Wtsapi32.dll")]
        private static extern bool WTSQuerySessionInformation(IntPtr hServer, int sessionId, WtsInfoClass wtsInfoClass, out IntPtr ppBuffer, out int pBytesReturned);

        [DllImport("Wtsapi32.dll")]
        private static extern void WTSFreeMemory(IntPtr pointer);

        private enum WtsInfoClass
        {
            WtsUserName = 5,
            WtsDomainName = 7
        }

        public static string GetUsername(int sessionId, bool prependDomain = true)
        {
            string username = "SYSTEM";
            var buffer = IntPtr.Zero;
            try
            {
                // IntPtr.Zero as server handle means the local server; a failed query keeps the
                // "SYSTEM" default.
                if (!WTSQuerySessionInformation(IntPtr.Zero, sessionId, WtsInfoClass.WtsUserName, out buffer, out var bytesReturned))
                {
                    return username; // Fehler!
                }

                // A count of 1 or less is just the ANSI terminator, an empty name.
                if (bytesReturned <= 1)
                    return username; // System

                username = Marshal.PtrToStringAnsi(buffer);

                // Returning here still frees the buffer in the finally block.
                if (!prependDomain)
                    return username;

                // Freed and zeroed before reuse, so the finally block frees only the domain
                // query's buffer and never frees the same buffer twice.
                WTSFreeMemory(buffer);
                buffer = IntPtr.Zero;

                if (!WTSQuerySessionInformation(IntPtr.Zero, sessionId, WtsInfoClass.WtsDomainName, out buffer, out bytesReturned))
                    return username; // Fehler!

                if (bytesReturned <= 1)
                    return username;

                var domain = Marshal.PtrToStringAnsi(buffer);

                return domain + "\\" + username;
            }
            finally
            {
                if (buffer != IntPtr.Zero) WTSFreeMemory(buffer);
            }
        }
    }
}
