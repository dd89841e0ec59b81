using System;
using System.Runtime.InteropServices;
using FILETIME = System.Runtime.InteropServices.ComTypes.FILETIME;

namespace VelnoLin.Infrastructure.Advanced.WindowsUserManagement
{
    /// <summary>
    /// The account state NetValidatePasswordPolicy reads and returns (lmaccess.h).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NET_VALIDATE_PERSISTED_FIELDS
    {
        public uint PresentFields;
        public FILETIME PasswordLastSet;
        public FILETIME BadPasswordTime;
        public FILETIME LockoutTime;
        public uint BadPasswordCount;
        public uint PasswordHistoryLength;
        public IntPtr PasswordHistory;
    }

    /// <summary>
    /// A stored password hash (lmaccess.h).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NET_VALIDATE_PASSWORD_HASH
    {
        public uint Length;
        public IntPtr Hash;
    }

    /// <summary>
    /// Input of a password change check: the new password (a BSTR) and the account name.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct NET_VALIDATE_PASSWORD_CHANGE_INPUT_ARG
    {
        public NET_VALIDATE_PERSISTED_FIELDS InputPersistedFields;
        public IntPtr ClearPassword;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string UserAccountName;
        public NET_VALIDATE_PASSWORD_HASH HashedPassword;
        [MarshalAs(UnmanagedType.U1)]
        public bool PasswordMatched;
    }

    /// <summary>
    /// Output of NetValidatePasswordPolicy: ValidationStatus tells whether the password passes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NET_VALIDATE_OUTPUT_ARG
    {
        public NET_VALIDATE_PERSISTED_FIELDS ChangedPersistedFields;
        public NET_API_STATUS ValidationStatus;
    }

    /// <summary>
    /// Level 0 of NetUserModalsGet/NetUserModalsSet: the password policy of the machine.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct USER_MODALS_INFO_0
    {
        public uint usrmod0_min_passwd_len;
        public uint usrmod0_max_passwd_age;
        public uint usrmod0_min_passwd_age;
        public uint usrmod0_force_logoff;
        public uint usrmod0_password_hist_len;
    }
}
