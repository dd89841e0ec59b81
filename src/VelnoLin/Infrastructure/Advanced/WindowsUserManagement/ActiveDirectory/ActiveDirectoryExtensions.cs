/*
 * Manages local Windows accounts and groups through the WinNT directory provider, exposing each
 * operation as an extension method on object that casts its arguments to DirectoryEntry. A caller
 * first obtains the machine context from CreateLocalDirectoryEntryContext, then looks up or adds
 * users and groups under it, and passes the resulting entries to the membership, password and flag
 * methods. Membership and flag changes are written with CommitChanges inside each method. Passing
 * anything other than a DirectoryEntry (or a SecurityIdentifier or string where those are cast)
 * throws InvalidCastException at the cast.
 */
using System;
using System.DirectoryServices;
using System.Linq;
using System.Security.Principal;
using System.Text;

namespace VelnoLin.Infrastructure.Advanced.WindowsUserManagement.ActiveDirectory
{
    internal static class ActiveDirectoryExtensions
    {
        /// <summary>
        /// Creates a child entry of schema class User under the context. The new entry is written
        /// only when CommitChanges runs on it, which SetUserPassword does, so chaining the two
        /// persists the account.
        /// </summary>
        internal static DirectoryEntry AddUserToDirectoryEntry(this object activeDirectoryContext, object userName)
        {
            return ((DirectoryEntry)activeDirectoryContext).Children.Add((string)userName, "User");
        }

        /// <summary>
        /// Checks the user before the group, so if both are wrong the user error is the one thrown.
        /// The group's Add method receives the user's ADsPath, and the change is committed at once.
        /// </summary>
        internal static void AddUserToLocalGroup(this object userGroup, object user)
        {
            user.AssertIsUser();
            userGroup.AssertIsGroup();
            ((DirectoryEntry)userGroup).Invoke("Add", (( DirectoryEntry)user).Path);
            ((DirectoryEntry)userGroup).CommitChanges();
        }

        /// <summary>
        /// Builds a WinNT path for the current machine's computer object; the returned entry is the
        /// context the other methods expect, and the caller owns its disposal.
        /// </summary>
        internal static DirectoryEntry CreateLocalDirectoryEntryContext()
        {
            return new DirectoryEntry("WinNT://" + Environment.MachineName + ",computer");
        }

        /// <summary>
        /// Removes the given child entry from the context's children; the entry must be a direct
        /// child of that context.
        /// </summary>
        internal static void DeleteUserFromDirectoryEntry(this object activeDirectoryContext, object userDirectoryEntry)
        {
            ((DirectoryEntry)activeDirectoryContext).Children.Remove((DirectoryEntry)userDirectoryEntry);
        }

        /// <summary>
        /// Enumerates every child, keeps only groups and compares SID strings. ExtractSid refreshes
        /// each group's cache, so the lookup costs one property fetch per group. SingleOrDefault
        /// returns null when nothing matches and throws if two groups share the SID.
        /// </summary>
        internal static DirectoryEntry GetLocalGroupDirectoryEntryOrDefault(this object activeDirectoryContext, object securityIdentifier)
        {
            var sid = (SecurityIdentifier)securityIdentifier;

            return ((DirectoryEntry)activeDirectoryContext)
                .Children
                .OfType<DirectoryEntry>()
                .Where(IsOfTypeGroup)

                // For some reason it's easier to match 'sid' string 
                // than to use 'Equals' method for given SID instance.
                .SingleOrDefault(group => sid.Value == ExtractSid(group).Value);
        }

        /// <summary>
        /// Matches names case-insensitively using the current culture, so "Admin" and "admin" find
        /// the same user. Null means no user has that name; two matches throw
        /// InvalidOperationException.
        /// </summary>
        internal static DirectoryEntry GetLocalUserDirectoryEntryOrDefault(this object activeDirectoryContext, object userName) 
        {
            return ((DirectoryEntry)activeDirectoryContext)
                .Children
                .OfType<DirectoryEntry>()
                .Where(IsOfTypeUser)
                .SingleOrDefault(user => string.Equals(user.Name, (string)userName, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Reads the user's SID, then walks the group's native member list and compares each
        /// member's SID as a string, returning true at the first match and false for an empty
        /// group.
        /// </summary>
        internal static bool IsUserMemberOfLocalGroup(this object userGroup, object user)
        {
            user.AssertIsUser();
            userGroup.AssertIsGroup();

            ((DirectoryEntry)user).RefreshCache(
                new[] 
                { 
                    "objectSid"
                });

            // The SID is stored as binary, so it is read from offset 0 into a SecurityIdentifier
            // to get its string form.
            var userSecurityIdentifier = new SecurityIdentifier((byte[])((DirectoryEntry)user)
                .Properties["objectSid"].Value, 0);
            
            // The members call returns a COM collection; each item is wrapped in its own
            // DirectoryEntry below.
            var members = ((DirectoryEntry)userGroup).Invoke("members", null);

            foreach (var member in (System.Collections.IEnumerable)members)
            {
                // The using block disposes each wrapper, including the one open when the loop
                // returns true.
                using (var memberDirectoryEntry = new DirectoryEntry(member))
                    if (user.IsOfTypeUser() && string.Equals(
                            new SecurityIdentifier((byte[])memberDirectoryEntry
                                .Properties["objectSid"]
                                    .Value, 0)
                                        .Value, userSecurityIdentifier.Value))
                    {
                        return true;
                    }
            }

            return false;
        }

        /// <summary>
        /// Mirrors AddUserToLocalGroup: same checks and order, but calls the group's Remove method
        /// with the user's path and commits.
        /// </summary>
        internal static void RemoveUserFromLocalGroup(this object userGroup, object user)
        {
            user.AssertIsUser();
            userGroup.AssertIsGroup();
            ((DirectoryEntry)userGroup).Invoke("Remove", ((DirectoryEntry)user).Path);
            ((DirectoryEntry)userGroup).CommitChanges();
        }

        /// <summary>
        /// Sets the password through the native SetPassword method, commits, and returns the same
        /// entry so calls can be chained.
        /// </summary>
        internal static DirectoryEntry SetUserPassword(this object userDirectoryEntry, object userPassword)
        {
            var resultDirectoryEntry = (DirectoryEntry)userDirectoryEntry;
            
            resultDirectoryEntry
                .Invoke("SetPassword", userPassword);

            resultDirectoryEntry
                .CommitChanges();

            return resultDirectoryEntry;
        }

        /// <summary>
        /// Refreshes the cache first so the bitwise OR starts from the stored flags rather than
        /// stale cached ones.
        /// </summary>
        internal static DirectoryEntry SetUserPasswordToNonExpire(this object userDirectoryEntry)
        {
            ((DirectoryEntry)userDirectoryEntry).RefreshCache();
            
            // User account property 'UserFlags' contains account settings, 
            // including two useful settings:
            // UF_ACCOUNTDISABLE:   Account is disabled & cannot be used for logon attempts.
            // UF_DONT_EXPIRE_PASSWD: Password doesn't expire for user account.

            // All active directory properties are represented via PropertyValueCollection
            // which enables to change its value and commit changes to the Active directory.

            var property = ((DirectoryEntry)userDirectoryEntry)
                .Properties["UserFlags"];

            // These two checks turn a missing property or value into an InvalidOperationException
            // that names the user.
            if (property == null)
                throw new System.InvalidOperationException(
                    new StringBuilder()
                        .Append("Cannot set password to NonExpire for user:'")
                        .Append(((DirectoryEntry)userDirectoryEntry).Name)
                        .Append("'. ")
                        .Append("Unable to obtain UserFlags Active Directory property.")
                        .ToString());

            if (property.Value == null)
                throw new System.InvalidOperationException(
                    new StringBuilder()
                        .Append("Cannot set password to DonNotExpire for user:'")
                        .Append(((DirectoryEntry)userDirectoryEntry).Name)
                        .Append("'. ")
                        .Append("The value of UserFlags Active Directory property was NULL.")
                        .ToString());

            //// FLAG: 1 0000 0000 0000 0000 to not expire the password.                                                              
            property.Value = (int)property.Value | 0x10000;
            ((DirectoryEntry)userDirectoryEntry).CommitChanges();

            // The OR only adds the bit and leaves other flags unchanged; for example 0x0201
            // becomes 0x10201, and a value that already has it stays the same. The (int) cast
            // needs the value to be a boxed int.
            return (DirectoryEntry)userDirectoryEntry;
        }

        /// <summary>
        /// Clears the disabled bit in UserFlags and leaves every other bit as stored.
        /// </summary>
        internal static DirectoryEntry SetUserStateEnabled(this object userDirectoryEntry)
        {
            ((DirectoryEntry)userDirectoryEntry).RefreshCache();
            
            // User account property 'UserFlags' contains account settings, 
            // including two useful settings:
            // UF_ACCOUNTDISABLE:   Account is disabled & cannot be used for logon attempts.
            // UF_DONT_EXPIRE_PASSWD: Password doesn't expire for user account.

            // All active directory properties are represented via PropertyValueCollection
            // which enables to change its value and commit changes to the Active directory.

            PropertyValueCollection property = 
                ((DirectoryEntry)userDirectoryEntry)
                    .Properties["UserFlags"];

            if (property == null)
                throw new System.InvalidOperationException(
                    new StringBuilder()
                        .Append("Cannot set user state to enabled for user:'")
                        .Append(((DirectoryEntry)userDirectoryEntry).Name)
                        .Append("'. ")
                        .Append("Unable to obtain UserFlags Active Directory property.")
                        .ToString());

            if (property.Value == null)
                throw new System.InvalidOperationException(
                    new StringBuilder()
                        .Append("Cannot set user state to enabled for user:'")
                        .Append(((DirectoryEntry)userDirectoryEntry).Name)
                        .Append("'. ")
                        .Append("The value of UserFlags Active Directory property was NULL.")
                        .ToString());

            // The value is turned into a decimal string; Enum.TryParse accepts numeric strings, so
            // a combination of flags parses even when it is not one named member.
            string userFlagsValue = property.Value.ToString();

            ADUserAccountControl userFlags;

            if (!System.Enum.TryParse(userFlagsValue, true, out userFlags))
            {
                throw new System.InvalidOperationException(
                    new StringBuilder()
                        .Append("Cannot set user state to enabled for user:'" + ((DirectoryEntry)userDirectoryEntry).Name + "'. ")
                        .Append("Unable to parse current 'ADUserAccountControl' ")
                        .Append("value from " + userFlagsValue + ".")
                        .ToString());
            }

            // Writes only when the account is disabled, so an already enabled account causes no
            // commit.
            if (userFlags.HasFlag(ADUserAccountControl.ACCOUNTDISABLE))
            {
                // AND with the complement clears just the ACCOUNTDISABLE bit; the (int) cast
                // writes it back in the property's integer form.
                userFlags = userFlags & ~ADUserAccountControl.ACCOUNTDISABLE;
                property.Value = (int)userFlags; 
                ((DirectoryEntry)userDirectoryEntry).CommitChanges();
            }

            return (DirectoryEntry)userDirectoryEntry;
        }

        #region Helpers 
        /// <summary>
        /// Throws NotSupportedException whose message includes the actual schema class name of the
        /// entry.
        /// </summary>
        private static void AssertIsGroup(this object group)
        {
            if (!((DirectoryEntry)group).IsOfTypeGroup())
            {
                throw new System.NotSupportedException(
                    new StringBuilder()
                        .Append("The passed group directory entry is not of expected type ")
                        .Append("'Group'")
                        .Append(" but of type " + ((DirectoryEntry)group).SchemaClassName + "'.")
                        .ToString());
            }
        }

        /// <summary>
        /// Same check as AssertIsGroup, for schema class User.
        /// </summary>
        private static void AssertIsUser(this object user)
        {
            if (!((DirectoryEntry)user).IsOfTypeUser())
            {
                throw new System.NotSupportedException(
                    new StringBuilder()
                        .Append("The passed user directory entry is not of expected type ")
                        .Append("'User'")
                        .Append(" but of type " + ((DirectoryEntry)user).SchemaClassName + "'.")
                        .ToString());
            }
        }

        /// <summary>
        /// Does a full RefreshCache before reading objectSid, so the SID is fetched from the
        /// directory rather than a possibly empty cache.
        /// </summary>
        private static SecurityIdentifier ExtractSid(this object activeDirectoryEntry)
        {
            var directoryEntry = (DirectoryEntry)activeDirectoryEntry;

            directoryEntry.RefreshCache();

            return new SecurityIdentifier((byte[])directoryEntry.Properties["objectSid"].Value, 0);
        }
        
        /// <summary>
        /// Compares SchemaClassName with Group ignoring case; this also serves as the filter in
        /// GetLocalGroupDirectoryEntryOrDefault.
        /// </summary>
        private static bool IsOfTypeGroup(this object group)
        {
            return string.Equals(
                ((DirectoryEntry)group).SchemaClassName, 
                "Group", 
                StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Case-insensitive match of SchemaClassName against User, used by the lookup filter and
        /// AssertIsUser.
        /// </summary>
        private static bool IsOfTypeUser(this object user)
        {
            return string.Equals(((DirectoryEntry)user).SchemaClassName, 
                "User", 
                StringComparison.CurrentCultureIgnoreCase);
        }
        #endregion
    }
}
