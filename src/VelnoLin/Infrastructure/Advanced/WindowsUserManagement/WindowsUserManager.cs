using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Infrastructure.Advanced.WindowsUserManagement.ActiveDirectory;
using VelnoLin.Infrastructure.Core.Assertions;
using System.DirectoryServices;
using System.Security.Principal;

namespace VelnoLin.Infrastructure.Advanced.WindowsUserManagement
{
    public static class WindowsUserManager
    {
        #region Public API

        /// <summary>
        /// Extension on the group entry so calls read as group.AddUserToLocalGroup(user); both
        /// arguments are required.
        /// </summary>
        public static void AddUserToLocalGroup(this DirectoryEntry userGroupDirectoryEntry,
            DirectoryEntry userDirectoryEntry)
        {
            Assertion.NotNull(userGroupDirectoryEntry, "userGroupDirectoryEntry");
            Assertion.NotNull(userDirectoryEntry, "userDirectoryEntry");

            ActiveDirectoryExtensions.AddUserToLocalGroup(userGroupDirectoryEntry, userDirectoryEntry);
        }

        /// <summary>
        /// Creates a user account with the provided <paramref name="userName"/> and <paramref name="password"/> on the local machine.
        /// </summary>
        /// <param name="userName">Name of User Account to create within local machine</param>
        /// <param name="password">Password of new User Account that will be created within local machine</param>
        /// <returns>
        /// A <see cref="DirectoryEntry"/> representing a Windows User Account within Local Machine 
        /// corresponding with the <paramref name="userName"/> that was passed.
        /// </returns>
        /// <remarks>Use this method when you want to create a Windows User account within local machine.</remarks>
        public static DirectoryEntry CreateLocalWindowsUser(string userName, string password)
        {
            Assertion.NotNull(userName, "userName");
            Assertion.NotNull(password, "password");

            // Each call opens a fresh local machine context rather than sharing one, so callers
            // hold no context state between operations.
            var localMachineDirectoryEntryContext =
                ActiveDirectoryExtensions.CreateLocalDirectoryEntryContext();
            // The account is added before the password is set; if setting the password throws, the
            // new account stays on the machine and the caller receives no entry for it.
            var userDirectoryEntry = localMachineDirectoryEntryContext.AddUserToDirectoryEntry(userName);
            userDirectoryEntry.SetPasswordOfWindowsUser(password);

            return userDirectoryEntry;
        }

        /// <summary>
        /// Removes this <paramref name="userDirectoryEntry"/>  from local machine directory entry.
        /// </summary>
        /// <param name="userDirectoryEntry">Instance of <see cref="DirectoryEntry"/> representing a Windows user to delete.</param>
        /// <remarks>Use this method when you want to delete a Windows User account from local machine.</remarks>
        public static void DeleteLocalWindowsUser(this DirectoryEntry userDirectoryEntry)
        {
            // Only the entry is checked for null here; deletion goes through a new local machine
            // context, not through the entry's own parent.
            Assertion.NotNull(userDirectoryEntry, "userDirectoryEntry");

            var localMachineDirectoryEntryContext =
                ActiveDirectoryExtensions.CreateLocalDirectoryEntryContext();
            localMachineDirectoryEntryContext.DeleteUserFromDirectoryEntry(userDirectoryEntry);
        }

        /// <summary>
        /// Returns the same entry that SetUserStateEnabled returns, so calls can be chained.
        /// </summary>
        public static DirectoryEntry EnableWindowsUserAccount(this DirectoryEntry userDirectoryEntry)
        {
            Assertion.NotNull(userDirectoryEntry, "userDirectoryEntry");

            return userDirectoryEntry.SetUserStateEnabled();
        }

        /// <summary>
        /// Gets the User Account corresponding with the passed <paramref name="userName" /> from local machine
        /// </summary>
        /// <param name="userName">Windows User Account Name whose Directory Entry needs to be returned</param>
        /// <returns>
        /// A <see cref="DirectoryEntry"/> representing a Windows User Account corresponding with the passed <paramref name="userName" />.
        /// If the User does not exists a default value <c>null</c> would be returned instead of <see cref="DirectoryEntry" />.
        /// </returns>
        /// <remarks>Use this method when you want to get a specific User <see cref="DirectoryEntry" /> from local machine</remarks>
        public static DirectoryEntry GetLocalWindowsUserOrDefault(string userName)
        {
            Assertion.NotNull(userName, "userName");

            var localMachineDirectoryEntryContext =
                ActiveDirectoryExtensions.CreateLocalDirectoryEntryContext();

            // Returns null rather than throwing when no local user has this name.
            return localMachineDirectoryEntryContext.GetLocalUserDirectoryEntryOrDefault(userName);
        }

        public static bool IsUserMemberOfLocalGroup(this DirectoryEntry userGroup, DirectoryEntry userEntry)
        {
            Assertion.NotNull(userGroup, "userGroup");
            Assertion.NotNull(userEntry, "userEntry");

            return ActiveDirectoryExtensions.IsUserMemberOfLocalGroup(userGroup, userEntry);
        }

        public static void RemoveUserFromLocalGroup(this DirectoryEntry userGroupDirectoryEntry,
            DirectoryEntry userDirectoryEntry)
        {
            Assertion.NotNull(userGroupDirectoryEntry, "userGroupDirectoryEntry");
            Assertion.NotNull(userDirectoryEntry, "userDirectoryEntry");

            ActiveDirectoryExtensions.RemoveUserFromLocalGroup(userGroupDirectoryEntry, userDirectoryEntry);
        }

        /// <summary>
        /// Modifies a user account password with the provided <paramref name="userPassword"/> on the local machine.
        /// </summary>
        /// <param name="userDirectoryEntry">Windows User Account Directory Entry <see cref="DirectoryEntry"/>
        /// corresponding with the <paramref name="userPassword"/> that was passed.</param>
        /// <param name="userPassword">Password of User Account that should be updated within local machine</param>
        /// <returns>
        /// A <see cref="DirectoryEntry"/> representing updated Windows User Account within Local Machine 
        /// corresponding with the <paramref name="userPassword"/> that was passed.
        /// </returns>
        public static DirectoryEntry SetPasswordOfWindowsUser(this DirectoryEntry userDirectoryEntry, string userPassword)
        {
            // Only the entry is checked here; the password is passed on unchecked, so a null
            // password reaches SetUserPassword.
            Assertion.NotNull(userDirectoryEntry, "userDirectoryEntry");
            return userDirectoryEntry.SetUserPassword(userPassword);
        }

        public static DirectoryEntry SetPasswordOfWindowsUserToNonExpire(this DirectoryEntry userDirectoryEntry)
        {
            Assertion.NotNull(userDirectoryEntry, "userDirectoryEntry");
            return userDirectoryEntry.SetUserPasswordToNonExpire();
        }

        #endregion

        #region Extensions

        /// <summary>
        /// Grants the account right whose name is the enum member's name, so LsaPolicy member names
        /// must match Windows right names exactly. The right is looked up by the entry's Name, not
        /// by its SID.
        /// </summary>
        public static DirectoryEntry SetPolicyForWindowsUser(this DirectoryEntry userDirectoryEntry, 
            LsaPolicy lsaPolicy)
        {
            Assertion.NotNull(userDirectoryEntry, "userDirectoryEntry");
            using (var lsaWrapper = new LsaWrapper())
            {
                var privilegeName = Enum.GetName(typeof (LsaPolicy), lsaPolicy);
                string result;
                lsaWrapper.AddPrivileges(userDirectoryEntry.Name, privilegeName, out result);
                // LsaWrapper reports failure through the out string rather than by throwing; any
                // non-empty text is turned into an exception.
                if (!String.IsNullOrEmpty(result))
                {
                    throw new InvalidOperationException(result);
                }
                
                // Returned inside the using block; the wrapper is still disposed before the caller
                // receives the entry.
                return userDirectoryEntry;
            }   
        }

        public static DirectoryEntry RemovePolicyForWindowsUser(this DirectoryEntry userDirectoryEntry, 
            LsaPolicy lsaPolicy)
        {
            Assertion.NotNull(userDirectoryEntry, "userDirectoryEntry");
            using (var lsaWrapper = new LsaWrapper())
            {
                // An undefined LsaPolicy value gives a null name from Enum.GetName, which is
                // passed on as is.
                var privilegeName = Enum.GetName(typeof (LsaPolicy), lsaPolicy);
                string result;
                lsaWrapper.RemovePrivileges(userDirectoryEntry.Name, privilegeName, out result);
                // As with granting, an empty or null result means success and anything else is
                // thrown as the message.
                if (String.IsNullOrEmpty(result))
                {
                    return userDirectoryEntry;
                }
                
                throw new InvalidOperationException(result);
            }
        }

        public static IEnumerable<String> EnumeratePoliciesForWindowsUser(this DirectoryEntry userDirectoryEntry)
        {
            Assertion.NotNull(userDirectoryEntry, "userDirectoryEntry");
            using (var lsaWrapper = new LsaWrapper())
            {
                string errorResult;
                // A non-empty error takes precedence over the result; a null result with no error
                // text still throws, so callers never receive null.
                var result = lsaWrapper.EnumeratePrivileges(userDirectoryEntry.Name, out errorResult);
                if (!String.IsNullOrEmpty(errorResult))
                {
                    throw new InvalidOperationException(errorResult);
                }
                
                if (result == null)
                {
                    throw new InvalidOperationException();
                }

                // The sequence is returned after the wrapper is disposed, so it must not depend on
                // the wrapper staying open.
                return result;
            }
        }

        /// <summary>
        /// Resolves a SID to a local group entry, for example WorldSecurityIdentifier. Unlike the
        /// OrDefault lookups, a missing group throws, with the SID string in the message.
        /// </summary>
        public static DirectoryEntry ToDirectoryEntry(this SecurityIdentifier securityIdentifier)
        {
            Assertion.NotNull(securityIdentifier, "securityIdentifier");
            var groupEntry =
                ActiveDirectoryExtensions.CreateLocalDirectoryEntryContext()
                    .GetLocalGroupDirectoryEntryOrDefault(securityIdentifier);
            if (groupEntry == null)
            {
                throw new Exception("Unable to find group for SID: '" + securityIdentifier.Value + "'");
            }
            return groupEntry;
        }

        public static void ValidatePasswordOfWindowsUser(this DirectoryEntry userDirectoryEntry, string userPassword)
        {
            Assertion.NotNull(userDirectoryEntry, "userDirectoryEntry");
            Assertion.NotNull(userPassword, "userPassword");

            // Validation is by account name; this method returns nothing, so any failure shows
            // only through PolicyHelper.
            PolicyHelper.ValidatePasswordForWindowsUser(userDirectoryEntry.Name, userPassword);
        }

        #endregion
    }
}
