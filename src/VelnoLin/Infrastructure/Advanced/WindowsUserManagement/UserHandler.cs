using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using VelnoLin.Infrastructure.Advanced.WindowsUserManagement.ActiveDirectory;

namespace VelnoLin.Infrastructure.Advanced.WindowsUserManagement
{
    public class UserHandler
    {
        [Obsolete]
        public static UserPrincipal CreateOrReplaceUser(string username, string password, bool passwordNeverExpires, out string errorMessage,
            out string infoMessage)
        {
            UserPrincipal userPrincipal;
            
            infoMessage = string.Empty;
            userPrincipal = GetUser(username, out errorMessage);

            // GetUser returns null both on failure and when no user exists, so the error is
            // checked first to tell the two apart.
            if (!string.IsNullOrEmpty(errorMessage))
                return null;

            if (userPrincipal == null)
            {
                userPrincipal = new UserPrincipal(GetPrincipalContext())
                {
                    Name = username
                };
            }
            else
            {
                // This is informational only. The existing principal is reused and its password,
                // enabled state and expiry setting are overwritten.
                infoMessage = string.Format("User {0} already exists. User will be resetted!", userPrincipal);
            }

            userPrincipal.SetPassword(password);

            userPrincipal.Enabled = true;
            userPrincipal.PasswordNeverExpires = passwordNeverExpires;
            try
            {
                userPrincipal.Save();
            }
            catch (Exception e)
            {
                // The principal is returned even when Save failed, so errorMessage is the only
                // sign of failure.
                errorMessage = "Error on saving new user: " + e;
            }

            return userPrincipal;
        }
        
        /// <summary>
        /// Creates a new user in windows local security system
        /// </summary>
        /// <param name="username">Username of the new user.</param>
        /// <param name="password">Password of the new user.</param>
        /// <param name="passwordNeverExpires">Should the password of the new user expire.</param>
        /// <param name="errorMessage">If there is an error this will contain the errormessage.</param>
        /// <param name="infoMessage">If there is no error, but we want to inform the client.</param>
        /// <returns>Returns the directory entry of the new user.</returns>
        public static DirectoryEntry CreateOrReplaceUserUsingLocalAd(string username, string password, bool passwordNeverExpires, out string errorMessage, out string infoMessage)
        {
            infoMessage = string.Empty;
            var userEntry = TryGetUserAdEntry(username, out errorMessage);

            if (!string.IsNullOrEmpty(errorMessage))
                return null;

            // An existing user is reused, not removed and re-added. Only its password is reset,
            // and the account is enabled.
            if (userEntry != null)
                infoMessage = $"User {userEntry.Name} already exists. User will be resetted!";
            else
                userEntry = GetLocalDirectoryEntryContext().Children.Add(username, "user");

                try
                {
                    // The password is set and committed first, which also creates a new account.
                    // RefreshCache then reloads the stored properties so that UserFlags holds the
                    // real value before the bits are edited and committed a second time.
                    userEntry.Invoke("SetPassword", new object[] { password });
                    userEntry.CommitChanges();
                    userEntry.RefreshCache();

                    // Passing false does not clear the flag on an existing user, so a replaced
                    // account keeps a non-expiring password if it already had one.
                    if (passwordNeverExpires)
                        SetUserPasswordToNonExpire(userEntry);
                    
                    EnableAdUserAccount(userEntry);

                    userEntry.CommitChanges();
                }
                catch (Exception e)
                {
                    // A failure at any step still returns the entry, so callers must check
                    // errorMessage rather than rely on a null result.
                    errorMessage = "Error on saving new user: " + e;
                }

                return userEntry;
        }

        /// <summary>
        /// Creates a new user in windows local security system
        /// </summary>
        /// <param name="username">Username of the new user.</param>
        /// <param name="password">Password of the new user.</param>
        /// <param name="passwordNeverExpires">Should the password of the new user expire.</param>
        /// <param name="errorMessage">If there is an error this will contain the errormessage.</param>
        /// <returns>Returns a userPrincipleObject of the new user.</returns>
        [Obsolete()]
        public static UserPrincipal CreateUser(string username, string password, bool passwordNeverExpires, out string errorMessage)
        {
            UserPrincipal userPrincipal = GetUser(username, out errorMessage);
            
            // An existing user is returned as is, so the password and expiry arguments are ignored
            // for it. Because GetUser yields null on error, this check cannot hide an error.
            if (userPrincipal != null)
                return userPrincipal;

            if (!string.IsNullOrEmpty(errorMessage))
                return null;
            
            userPrincipal = new UserPrincipal(GetPrincipalContext()) { Name = username };
            
            userPrincipal.SetPassword(password);
            userPrincipal.PasswordNeverExpires = passwordNeverExpires;
            try
            {
                userPrincipal.Save();
            }
            catch (Exception e)
            {
                errorMessage = "Error on saving new user: " + e;
            }

            return userPrincipal;
        }
        
        /// <summary>
        /// Creates a new user in windows local security system
        /// </summary>
        /// <param name="username">Username of the new user.</param>
        /// <param name="password">Password of the new user.</param>
        /// <param name="passwordNeverExpires">Should the password of the new user expire.</param>
        /// <param name="errorMessage">If there is an error this will contain the errormessage.</param>
        /// <returns>Returns the directory entry of the new user.</returns>
        public static DirectoryEntry CreateUserUsingLocalAd(string username, string password, bool passwordNeverExpires, out string errorMessage)
        {
            DirectoryEntry user = TryGetUserAdEntry(username, out errorMessage);
            
            // An existing entry is returned unchanged, and the supplied password is not applied.
            if (user != null)
                return user;

            if (!string.IsNullOrEmpty(errorMessage))
                return null;
            
            var adContext = GetLocalDirectoryEntryContext();
                
            try
            {
                user = adContext.Children.Add(username, "user");
                user.Invoke("SetPassword", new object[] { password });
                user.CommitChanges();
                user.RefreshCache();

                if (passwordNeverExpires)
                    SetUserPasswordToNonExpire(user);

                // The first commit creates the account with its password, and this one stores the flags. Unlike
                // CreateOrReplaceUserUsingLocalAd, this method does not explicitly enable the
                // account.
                user.CommitChanges();
            }
            catch (Exception e)
            {
                errorMessage = "Error on saving new user: " + e;
            }

            return user;
        }

        /// <summary>
        /// Delete a user in Windows security system
        /// </summary>
        /// <param name="username">Username of the user to delete</param>
        /// <param name="errorMessage">If there is an error this will contain the errormessage.</param>
        [Obsolete()]
        public static void DeleteUser(string username, out string errorMessage)
        {
            UserPrincipal user = GetUser(username, out errorMessage);
            
            if (!string.IsNullOrEmpty(errorMessage))
                return;

            if (user == null)
            {
                // A missing user is reported through errorMessage even though nothing failed, so
                // callers cannot treat any non-empty message as an error.
                errorMessage = "User does not exist, done!";
                return;
            }

            try
            {
                user.Delete();
            }
            catch (Exception e)
            {
                errorMessage = "Exception when deleting the account. " + e;
            }
        }
        
        /// <summary>
        /// Delete a user in Windows security system
        /// </summary>
        /// <param name="username">Username of the user to delete</param>
        /// <param name="errorMessage">If there is an error this will contain the errormessage.</param>
        public static void DeleteUserFromLocalAd(string username, out string errorMessage)
        {
            var user = TryGetUserAdEntry(username, out errorMessage);
            
            if (!string.IsNullOrEmpty(errorMessage))
                return;

            if (user == null)
            {
                errorMessage = "User does not exist, done!";
                return;
            }

            var adContext = GetLocalDirectoryEntryContext();

            try
            {
                // The entry to remove comes from a separate context instance for the same machine.
                adContext.Children.Remove(user);
            }
            catch (Exception e)
            {
                errorMessage = "Exception when deleting the account. " + e;
            }
        }

        /// <summary>
        /// Retrieve a userPrincipal object by providing the username.
        /// </summary>
        /// <param name="sUserName">Username of an existing user.</param>
        /// <param name="errorMessage">If there is an error this will contain the errormessage.</param>
        /// <returns>A userPrincipal object of the user, if there is an error a null value will be returned</returns>
        [Obsolete()]
        public static UserPrincipal GetUser(string sUserName, out string errorMessage)
        {
            errorMessage = string.Empty;
            
            var principalContext = GetPrincipalContext();
            UserPrincipal result;
            try
            {
                // FindByIdentity returns null when no user matches, and errorMessage then stays
                // empty.
                result = UserPrincipal.FindByIdentity(principalContext, IdentityType.Name, sUserName);
            }
            catch (Exception e)
            {
                errorMessage = "Error on find user by identity: " + e;
                result = null;
            }

            return result;
        }
        
        public static DirectoryEntry TryGetUserAdEntry(string sUserName, out string errorMessage)
        {
            errorMessage = string.Empty;
            
            var directoryContext = GetLocalDirectoryEntryContext();
            DirectoryEntry result = null;
            try
            {
                // The existence check runs first so that an unknown name yields null with an empty
                // errorMessage, which callers read as not found rather than as an error.
                if (UserExists(directoryContext, sUserName))
                    result = directoryContext.Children.Find(sUserName, "user");
                else
                    result = null;
            }
            catch (Exception e)
            {
                errorMessage = "Error on find user by identity: " + e;
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Sets the policy for the specified user.
        /// </summary>
        /// <param name="username">The username of the user to set the privilege for.</param>
        /// <param name="policy">Holds the the privilege to be applied for the user.</param>
        /// <param name="errorMessage">If there is an error this will contain the errormessage.</param>
        [Obsolete()]
        public static void SetPolicy(string username, string policy, out string errorMessage)
        {
            UserPrincipal user = GetUser(username, out errorMessage);
            
            if (!string.IsNullOrEmpty(errorMessage))
                return;

            if (user == null)
            {
                // Privileges are granted only to existing users. This method does not create the
                // account.
                errorMessage = "User does not exist, create one first!";
                return;
            }

            // The wrapper is disposed even when AddPrivileges throws. Exceptions from it are not
            // caught here, so they reach the caller. On success, errorMessage is whatever
            // AddPrivileges reports.
            LsaWrapper lsaWrapper = null;
            try
            {
                lsaWrapper = new LsaWrapper();
                lsaWrapper.AddPrivileges(username, policy, out errorMessage);
            }
            finally
            {
                lsaWrapper?.Dispose();
            }
        }
        
        /// <summary>
        /// Sets the policy for the specified user.
        /// </summary>
        /// <param name="username">The username of the user to set the privilege for.</param>
        /// <param name="policy">Holds the the privilege to be applied for the user.</param>
        /// <param name="errorMessage">If there is an error this will contain the errormessage.</param>
        public static void SetPolicyUsingLocalAd(string username, string policy, out string errorMessage)
        {
            var user = TryGetUserAdEntry(username, out errorMessage);
            
            if (!string.IsNullOrEmpty(errorMessage))
                return;

            if (user == null)
            {
                errorMessage = "User does not exist, create one first!";
                return;
            }

            // The wrapper is disposed even when AddPrivileges throws. Exceptions are not caught
            // and propagate to the caller.
            LsaWrapper lsaWrapper = null;
            try
            {
                lsaWrapper = new LsaWrapper();
                lsaWrapper.AddPrivileges(username, policy, out errorMessage);
            }
            finally
            {
                lsaWrapper?.Dispose();
            }
        }
        

        /// <summary>
        /// Every child of the machine entry is enumerated on each call. The schema class is matched
        /// ignoring case, and the user name is matched with ordinal, case-insensitive equality.
        /// </summary>
        private static bool UserExists(object directoryContext, object userName)
            => ((DirectoryEntry)directoryContext).Children.OfType<DirectoryEntry>()
                .Where(childEntry => string.Compare(childEntry.SchemaClassName, "User", StringComparison.CurrentCultureIgnoreCase) == 0)
                .Select(userEntry => userEntry.Name).Contains((string)userName, StringComparer.OrdinalIgnoreCase);

        private static DirectoryEntry GetLocalDirectoryEntryContext()
        {
            var machineWinNt = "WinNT://" + Environment.MachineName + ",computer";
            return new DirectoryEntry(machineWinNt);
        }

        [Obsolete()]
        private static PrincipalContext GetPrincipalContext()
            => new PrincipalContext(ContextType.Machine, Environment.MachineName, null, ContextOptions.Negotiate);

        private static void SetUserPasswordToNonExpire(object userEntry)
        {
            var userFlags = ((DirectoryEntry)userEntry).Properties["UserFlags"];

            // A missing or null UserFlags value leaves the entry untouched instead of throwing on
            // the int cast.
            if (userFlags == null || userFlags.Value == null)
                return;
            
            // This ORs 0x10000 into the existing flags rather than replacing them, so the disabled
            // state and any other bits survive. It only changes the cached property, so the caller
            // must call CommitChanges for it to take effect.
            userFlags.Value = (int)userFlags.Value | 0x10000;
        }

        private static void EnableAdUserAccount(object userEntry)
        {
            var usrFlags = ((DirectoryEntry)userEntry).Properties["UserFlags"];
		
            if (usrFlags == null || usrFlags.Value == null)
                return;
            
            // Enum.TryParse accepts the numeric text of the flags, so any integer value parses and
            // keeps its other bits. The method returns without change only when the value's text
            // is not parseable.
            if (!Enum.TryParse(usrFlags.Value.ToString(), out ADUserAccountControl userACFValue))
                return;
            
            if (!userACFValue.HasFlag(ADUserAccountControl.ACCOUNTDISABLE))
                return;
            // Only the disabled bit is cleared and every other flag bit is kept. If the account is
            // already enabled, the method returns above, so UserFlags is not written and the later
            // commit leaves it unchanged.
            userACFValue &= ~ADUserAccountControl.ACCOUNTDISABLE;
            usrFlags.Value = (int)userACFValue;
        }
    }
}
