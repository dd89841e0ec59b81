namespace VelnoLin.Infrastructure.Advanced.WindowsUserManagement
{
    /// <summary>
    /// Initialize a new instance of the PasswordPolicyInfo class. Not to be instantiated by constructor, but by calling <see cref="PolicyHelper.GetLocalPasswordPolicy"/>.
    /// </summary>
    /// <seealso cref="PolicyHelper.SetLocalPasswordPolicy"/>
    /// <seealso cref="PolicyHelper.GetLocalPasswordPolicy"/>
    public class PasswordPolicyInfo
    {
        /// <summary>
        /// All five fields stay at zero until the internal constructor copies them from a
        /// USER_MODALS_INFO_0, so any value written back to the system first comes from a live
        /// read.
        /// </summary>
        uint _minPasswordLen = 0;
        uint _maxPasswordAge = 0;
        uint _minPasswordAge = 0;
        uint _forceLogoff = 0;
        uint _passwordHistLen = 0;


        /// <summary>
        /// Only PolicyHelper.GetLocalPasswordPolicy creates instances, which keeps fields with no
        /// setter at the system's current values.
        /// </summary>
        internal PasswordPolicyInfo(USER_MODALS_INFO_0 policy)
        {
            _minPasswordLen = policy.usrmod0_min_passwd_len;  //Gets the minimum password length.  
            _maxPasswordAge = policy.usrmod0_max_passwd_age; //Gets the maximum password age.  
            _minPasswordAge = policy.usrmod0_min_passwd_age; //Gets the minimum password age. 
            _forceLogoff = policy.usrmod0_force_logoff; //Gets the force logoff time value.
            _passwordHistLen = policy.usrmod0_password_hist_len; //Gets the password history length. 
        }

        /// <summary>
        /// Sets the minimum length for passwords to go with this policy.
        /// </summary>
        /// <param name="minLen">The minimum length for passwords.</param>
        /// <remarks>
        /// This value will only be saved when it is set with <see cref="PasswordPolicyInfo.SetMinPasswordLen"/> on a <see cref="PasswordPolicyInfo"/> object
        /// which you have gotten by calling <see cref="PolicyHelper.GetLocalPasswordPolicy"/> and the <see cref="PasswordPolicyInfo"/> object
        /// has been saved using <see cref="PolicyHelper.SetLocalPasswordPolicy(PasswordPolicyInfo)"/>.
        /// </remarks>
        /// <seealso cref="PasswordPolicyInfo.GetMinPasswordLen"/>
        /// <seealso cref="PasswordPolicyInfo.SetPasswordHistoryLen"/>
        public void SetMinPasswordLen(uint minLen)
        {
            // The value is only held here; the machine's policy changes only when this object is
            // passed to PolicyHelper.SetLocalPasswordPolicy.
            _minPasswordLen = minLen;
        }
        
        
        /// <summary>
        /// Gets the minimum length for passwords to go with this policy.
        /// </summary>
        /// <returns>The minimum length for passwords.</returns>
        /// <seealso cref="PasswordPolicyInfo.SetMinPasswordLen"/>
        public uint GetMinPasswordLen()
        {
            return _minPasswordLen;
        }

        
        /// <summary>
        /// Sets the password history length for this policy.
        /// </summary>
        /// <param name="historyLen">The new value for password history length for this policy.</param>
        /// <seealso cref="PasswordPolicyInfo.GetMinPasswordLen"/>
        /// <seealso cref="PasswordPolicyInfo.SetMinPasswordLen"/>
        public void SetPasswordHistoryLen(uint historyLen)
        {
            _passwordHistLen = historyLen;
        }

        /// <summary>
        /// Every field is copied, including those with no public setter, so a save writes back the
        /// values read earlier for max age, min age and forced logoff rather than zeros.
        /// </summary>
        internal USER_MODALS_INFO_0 ToNetUserModalStruct()
        {
            USER_MODALS_INFO_0 umiObj = new USER_MODALS_INFO_0();

            umiObj.usrmod0_min_passwd_len = _minPasswordLen; //Sets the minimum password length.  
            umiObj.usrmod0_max_passwd_age = _maxPasswordAge; //Sets the maximum password age.  
            umiObj.usrmod0_min_passwd_age = _minPasswordAge; //Sets the minimum password age. 
            umiObj.usrmod0_force_logoff = _forceLogoff; //Sets the force logoff time value.
            umiObj.usrmod0_password_hist_len = _passwordHistLen; //Sets the password history length. 
        
            return umiObj;
        }

    }
}
