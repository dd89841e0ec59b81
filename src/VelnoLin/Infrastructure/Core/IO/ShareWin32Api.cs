/*
 * Declares P/Invoke bindings into Netapi32 for adding, deleting and enumerating network shares,
 * along with the marshalled structures those calls use. NetShareEnum returns a buffer that the
 * system allocates, and the caller must release it with NetApiBufferFree once the entries have
 * been read. The level argument of NetShareAdd and NetShareEnum selects which structure layout the
 * buffer holds, with 1 and 502 declared here.
 */
using System;
using System.Runtime.InteropServices;

namespace VelnoLin.Infrastructure.Core.IO
{
    internal static class ShareWin32Api
    {
        /// <summary>
        /// Passing this as prefMaxLen makes NetShareEnum allocate a buffer large enough for every
        /// entry, so a single call returns all shares.
        /// </summary>
        internal const uint MAX_PREFERRED_LENGTH = unchecked((uint)(-1));

        [DllImport("Netapi32.dll", SetLastError = true)]
        internal static extern int NetApiBufferFree(IntPtr buffer);

        [DllImport("Netapi32.dll")]
        internal static extern int NetShareAdd([MarshalAs(UnmanagedType.LPWStr)] string strServer, int dwLevel, IntPtr buf, IntPtr parm_err);

        [DllImport("Netapi32.dll")]
        internal static extern int NetShareDel([MarshalAs(UnmanagedType.LPWStr)] string strServer, [MarshalAs(UnmanagedType.LPWStr)] string strShareName, int reserved);

        [DllImport("Netapi32.dll")]
        internal static extern int NetShareEnum([MarshalAs(UnmanagedType.LPWStr)] string strServer, int dwLevel, ref IntPtr buf, uint prefMaxLen, ref int entriesRead, ref int totalEntries, ref int resumeHandle);

        internal enum SHARE_TYPE : ulong
        {
            STYPE_DISKTREE = 0,
            STYPE_PRINTQ = 1,
            STYPE_DEVICE = 2,
            STYPE_IPC = 3,
            /// <summary>
            /// A flag bit OR'd onto one of the base types to mark administrative shares such as C$
            /// or IPC$, so mask it off before comparing the base type.
            /// </summary>
            STYPE_SPECIAL = 0x80000000,
        }

        internal struct SHARE_INFO_1
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string shi1_netname;
            public uint shi1_type;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string shi1_remark;

            public override string ToString()
            {
                return this.shi1_netname;
            }
        }

        internal struct SHARE_INFO_502
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string shi502_netname;
            public uint shi502_type;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string shi502_remark;
            public int shi502_permissions;
            public int shi502_max_uses;
            public int shi502_current_uses;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string shi502_path;
            public IntPtr shi502_passwd;
            public int shi502_reserved;
            public IntPtr shi502_security_descriptor;
        }
    }
}
