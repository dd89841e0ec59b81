using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace VelnoLin.Infrastructure.Advanced.WindowsUserManagement.ActiveDirectory
{
    /// <summary>
    /// Grants, removes and lists account rights of the local security policy (advapi32 LSA
    /// functions). Failures are reported through the error text, not thrown. A privilege is a
    /// Windows right name (e.g. SeServiceLogonRight) or the name of an <see cref="LsaPolicy"/> member.
    /// </summary>
    public sealed class LsaWrapper : IDisposable
    {
        private const uint PolicyAllAccess = 0x00F0FFF;
        private IntPtr _policyHandle;
        private readonly string _openError;

        public LsaWrapper()
        {
            try
            {
                var systemName = new LSA_UNICODE_STRING();
                var attributes = new LSA_OBJECT_ATTRIBUTES();
                var status = LsaOpenPolicy(ref systemName, ref attributes, PolicyAllAccess, out _policyHandle);
                _openError = ToErrorMessage(status, "open the local security policy");
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                _openError = "The local security policy is not available on this system: " + ex.Message;
            }
        }

        public void AddPrivileges(string account, string privilege, out string errorMessage)
        {
            errorMessage = ChangeRights(account, privilege, true);
        }

        public void RemovePrivileges(string account, string privilege, out string errorMessage)
        {
            errorMessage = ChangeRights(account, privilege, false);
        }

        public IEnumerable<string> EnumeratePrivileges(string account, out string errorMessage)
        {
            errorMessage = _openError;
            if (!string.IsNullOrEmpty(errorMessage)) return null;
            try
            {
                var sid = GetSid(account);
                var status = LsaEnumerateAccountRights(_policyHandle, sid, out var rights, out var count);
                // An account without any right is reported as "file not found"; that is an empty list.
                if (LsaNtStatusToWinError(status) == 2) return new List<string>();
                errorMessage = ToErrorMessage(status, "enumerate the rights of '" + account + "'");
                if (!string.IsNullOrEmpty(errorMessage)) return null;
                var result = new List<string>();
                var size = Marshal.SizeOf(typeof(LSA_UNICODE_STRING));
                for (var i = 0; i < count; i++)
                {
                    var right = (LSA_UNICODE_STRING)Marshal.PtrToStructure(new IntPtr(rights.ToInt64() + i * size), typeof(LSA_UNICODE_STRING));
                    result.Add(Marshal.PtrToStringUni(right.Buffer, right.Length / 2));
                }
                LsaFreeMemory(rights);
                return result;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return null;
            }
        }

        public void Dispose()
        {
            if (_policyHandle != IntPtr.Zero)
            {
                LsaClose(_policyHandle);
                _policyHandle = IntPtr.Zero;
            }
        }

        private string ChangeRights(string account, string privilege, bool add)
        {
            if (!string.IsNullOrEmpty(_openError)) return _openError;
            try
            {
                var sid = GetSid(account);
                var right = ToUnicodeString(ToRightName(privilege));
                var rights = new[] { right };
                var status = add
                    ? LsaAddAccountRights(_policyHandle, sid, rights, 1)
                    : LsaRemoveAccountRights(_policyHandle, sid, false, rights, 1);
                return ToErrorMessage(status, (add ? "grant '" : "remove '") + privilege + "' for '" + account + "'");
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        private static string ToRightName(string privilege)
        {
            if (!Enum.TryParse(privilege, out LsaPolicy policy)) return privilege;
            var field = typeof(LsaPolicy).GetField(policy.ToString());
            var description = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return description?.Description ?? privilege;
        }

        private static byte[] GetSid(string account)
        {
            var sid = (SecurityIdentifier)new NTAccount(account).Translate(typeof(SecurityIdentifier));
            var bytes = new byte[sid.BinaryLength];
            sid.GetBinaryForm(bytes, 0);
            return bytes;
        }

        private static LSA_UNICODE_STRING ToUnicodeString(string value)
        {
            return new LSA_UNICODE_STRING
            {
                Buffer = Marshal.StringToHGlobalUni(value),
                Length = (ushort)(value.Length * 2),
                MaximumLength = (ushort)((value.Length + 1) * 2)
            };
        }

        private static string ToErrorMessage(uint status, string action)
        {
            if (status == 0) return string.Empty;
            return "Unable to " + action + ": " + new Win32Exception((int)LsaNtStatusToWinError(status)).Message;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct LSA_UNICODE_STRING
        {
            public ushort Length;
            public ushort MaximumLength;
            public IntPtr Buffer;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct LSA_OBJECT_ATTRIBUTES
        {
            public int Length;
            public IntPtr RootDirectory;
            public IntPtr ObjectName;
            public int Attributes;
            public IntPtr SecurityDescriptor;
            public IntPtr SecurityQualityOfService;
        }

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern uint LsaOpenPolicy(ref LSA_UNICODE_STRING systemName, ref LSA_OBJECT_ATTRIBUTES objectAttributes, uint desiredAccess, out IntPtr policyHandle);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern uint LsaAddAccountRights(IntPtr policyHandle, byte[] accountSid, LSA_UNICODE_STRING[] userRights, uint countOfRights);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern uint LsaRemoveAccountRights(IntPtr policyHandle, byte[] accountSid, bool allRights, LSA_UNICODE_STRING[] userRights, uint countOfRights);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern uint LsaEnumerateAccountRights(IntPtr policyHandle, byte[] accountSid, out IntPtr userRights, out uint countOfRights);

        [DllImport("advapi32.dll")]
        private static extern uint LsaNtStatusToWinError(uint status);

        [DllImport("advapi32.dll")]
        private static extern uint LsaFreeMemory(IntPtr buffer);

        [DllImport("advapi32.dll")]
        private static extern uint LsaClose(IntPtr policyHandle);
    }
}
