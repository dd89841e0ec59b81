using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;

namespace VelnoLin.Infrastructure.Advanced.WindowsUserManagement
{
    /// <summary>
    /// Helper class which has methods to get and set password policies on the system where the application is running.
    /// </summary>
    public static class PolicyHelper
    {
        /// <summary>
        /// Validates a password against the LOCAL system's password validation parameters, including the policy.
        /// </summary>
        /// <param name="username">Local username to check.</param>
        /// <param name="password">New password to test.</param>
        /// <seealso cref="PasswordPolicyException"/>
        public static void ValidatePasswordForWindowsUser(string username, string password)
        {
            // The BSTR allocated here is freed with ZeroFreeBSTR in the finally block of
            // ValidatePasswordUsingNetApi, which also clears the password text first; the pointer
            // is not freed in this method.
            IntPtr passwordPointer = Marshal.StringToBSTR(password);
            ValidatePasswordUsingNetApi(username, passwordPointer);
        }
        
        
        /// <summary>
        /// Gets the password policy for the LOCAL system the app is running on.
        /// </summary>
        /// <returns>The <see cref="PasswordPolicyInfo"/> object that contains the policy.</returns>
        /// <seealso cref="SetLocalPasswordPolicy(PasswordPolicyInfo)"/>
        public static PasswordPolicyInfo GetLocalPasswordPolicy()
        {
            // An empty server name is passed on as the server for NetUserModalsGet; the public
            // callers always use it to mean the local machine.
            USER_MODALS_INFO_0 umi = GetPolicy(System.String.Empty);
            return new PasswordPolicyInfo(umi);
        }


        /// <summary>
        /// Sets the password policy on the LOCAL system.
        /// </summary>
        /// <param name="policy">The new local password policy values.</param>
        /// <seealso cref="GetLocalPasswordPolicy"/>
        public static void SetLocalPasswordPolicy(PasswordPolicyInfo policy)
        {
            // Level 0 is used for both the read and the write, so every field of
            // USER_MODALS_INFO_0 is written back, including the ones this object has no setter
            // for.
            USER_MODALS_INFO_0 umi = policy.ToNetUserModalStruct();
            SetPolicy(System.String.Empty, umi);
        }


        #region private
        #region DllImports

        /// <summary>
        /// The output buffer from NetValidatePasswordPolicy is allocated by Netapi32 and must be
        /// released with this call rather than with Marshal.FreeHGlobal.
        /// </summary>
        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern NET_API_STATUS NetValidatePasswordPolicyFree(
            ref IntPtr outputArg);

        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern NET_API_STATUS NetValidatePasswordPolicy(
            [MarshalAs(UnmanagedType.LPWStr)] string serverName,
            IntPtr qualifier,
            NET_VALIDATE_PASSWORD_TYPE validationType,
            IntPtr inputArg,
            ref IntPtr outputArg);


        /// <summary>
    /// Retrieves the current password policy from the Windows Operating System.
    /// </summary>
    /// <param name="servername">Input servername. Null is assumed to be LOCAL machine.</param>
    /// <param name="level">The information level to retrieve.</param>
    /// <param name="bufptr">The return data retrieved from the OS.</param>
    /// <returns>Returns zero on success.</returns>
    [DllImport("Netapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    internal static extern int NetUserModalsGet(
        string servername,
        UInt32 level,
        ref IntPtr bufptr);

    /// <summary>
    /// Sets the specified local password policy on the local Windows OS.
    /// </summary>
    /// <param name="servername">Input servername. Null is assumed to be LOCAL machine.</param>
    /// <param name="level">The level of information to set.</param>
    /// <param name="bufptr">The structure to for which parameter values to set.</param>
    /// <param name="parm_err">Specifies which parameter was in error for this system call.</param>
    /// <returns>Zero on success.</returns>
    [DllImport("Netapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    internal static extern int NetUserModalsSet(
        string servername,
        UInt32 level,
        IntPtr bufptr,
        ref UInt32 parm_err);

        #endregion





        #region private methods




        /// <summary>
        /// Returns the DescriptionAttribute text of an enum value, or null when the value has no
        /// named member or the member has no attribute; in that case the exception messages end
        /// with an empty reason.
        /// </summary>
        internal static string GetDescription(this Enum value)
        {
            string name;
            FieldInfo info;
            DescriptionAttribute attribute;
            Type enumType = value.GetType();

            name = System.Enum.GetName(enumType, value);
            if (name != null)
            {
                info = enumType.GetField(name);
                if (info != null)
                {
                    attribute = System.Attribute.GetCustomAttribute(info, typeof(DescriptionAttribute)) as DescriptionAttribute;
                    if (attribute != null)
                    {
                        return attribute.Description;
                    }
                }
            }
            return null;
        }

        internal static void ValidatePasswordUsingNetApi(object username, IntPtr passwordPointer)
        {
            NET_VALIDATE_PASSWORD_CHANGE_INPUT_ARG input_arg = new NET_VALIDATE_PASSWORD_CHANGE_INPUT_ARG();
            IntPtr inputPointer = IntPtr.Zero, outputPointer = IntPtr.Zero;
            NET_VALIDATE_OUTPUT_ARG outputFromNet;
            NET_API_STATUS result;
            try
            {
                input_arg.UserAccountName = (string)username;
                // PasswordMatched is set to true so the check judges only the new password against
                // the rules and not whether an old password was entered correctly.
                input_arg.PasswordMatched = true;
                input_arg.ClearPassword = passwordPointer;
                inputPointer = Marshal.AllocHGlobal(Marshal.SizeOf(input_arg));
                // The struct copy holds the BSTR pointer, not the text itself, so the BSTR must
                // stay alive until NetValidatePasswordPolicy returns.
                Marshal.StructureToPtr(input_arg, inputPointer, false);

                result = NetValidatePasswordPolicy(Environment.MachineName, IntPtr.Zero, NET_VALIDATE_PASSWORD_TYPE.NetValidatePasswordChange,
                    inputPointer, ref outputPointer);

                // A failing return value means the call itself did not run, which is different
                // from the password being rejected; that rejection is only reported through
                // ValidationStatus below.
                if (result != NET_API_STATUS.NERR_Success)
                    throw new PasswordPolicyException(result, "The password validation failed! Current status: " + GetDescription(result));

                // outputPointer is only read after a successful return, because only then has
                // Netapi32 filled it in.
                outputFromNet = (NET_VALIDATE_OUTPUT_ARG)Marshal.PtrToStructure(outputPointer, typeof(NET_VALIDATE_OUTPUT_ARG));
                if (outputFromNet.ValidationStatus != NET_API_STATUS.NERR_Success)
                    throw new PasswordPolicyException(outputFromNet.ValidationStatus,
                        "The password does not meet the password policy requirements! Reason: " + GetDescription(outputFromNet.ValidationStatus));
            }
            finally
            {
                // Buffers are freed in a set order: first Netapi32's output, then the BSTR, which
                // is zeroed so the plain-text password does not stay in memory, and finally the
                // HGlobal block holding the input struct.
                if (outputPointer != IntPtr.Zero)
                {
                    NetValidatePasswordPolicyFree(ref outputPointer);
                }
                if (input_arg.ClearPassword != IntPtr.Zero)
                {
                    Marshal.ZeroFreeBSTR(input_arg.ClearPassword);
                }
                if (inputPointer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(inputPointer);
                }
            }
        }
        #region "Policy Settings"

        /// <summary>
        /// Retrieves the current password policy from the Windows Operating System.
        /// </summary>
        /// <param name="sServerName">The servername to query.</param>
        /// <returns>A USER_MODALS_INFO_0 structure with password policy info.</returns>
        internal static USER_MODALS_INFO_0 GetPolicy(object sServerName)
        {
            int retVal;

            //Set the level of information to retrieve.
            uint level = 0;
            IntPtr bufPtr = IntPtr.Zero;

            //Get the base data for the structure USER_MODALS_INFO_0.
            retVal = NetUserModalsGet((string)sServerName, level, ref bufPtr);

            // A nonzero return is a Win32 or NERR code; its text becomes the message of a plain
            // Exception, and the numeric code is not kept.
            if (retVal == 0)
            {
                // The struct is copied out of bufPtr before returning, so the returned value does
                // not depend on that buffer.
                return (USER_MODALS_INFO_0)Marshal.PtrToStructure(bufPtr,
                    typeof(USER_MODALS_INFO_0));
            }
            else
            {
                //If the operation was not successful, 
                //throw the error using the returned value.
                throw new Exception(new System.ComponentModel.Win32Exception(retVal).Message);
            }
        }


        /// <summary>
        /// Sets the specified local password policy on the Windows Operating System.
        /// </summary>
        /// <param name="sServerName">The servername to set the policy on.</param>
        /// <param name="umi">The policy.</param>
        internal static void SetPolicy(object sServerName, USER_MODALS_INFO_0 umi)
        {
            int retVal;

            //Set the level of information to set.
            uint level = 0;
            IntPtr tempBuffer = IntPtr.Zero;
            uint paramErr = 0;

            // The unmanaged copy is needed because NetUserModalsSet takes a pointer to the struct
            // rather than the struct itself.
            tempBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(USER_MODALS_INFO_0)));
            Marshal.StructureToPtr(umi, tempBuffer, false);

            // paramErr is filled in by the call, but only retVal is checked here, so which field
            // caused a failure is not reported.
            retVal = NetUserModalsSet((string)sServerName, level, tempBuffer, ref paramErr);

            //If not successful, throw the error using the returned value.
            if (retVal != 0)
            {
                throw new Exception(new System.ComponentModel.Win32Exception(retVal).Message);
            }
        }

        #endregion

        #endregion
        #endregion
    }
}
