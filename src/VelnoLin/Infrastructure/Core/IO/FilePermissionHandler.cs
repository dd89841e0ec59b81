using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Security.AccessControl;
using System.Security.Principal;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Infrastructure.Core.IO
{
    /// <summary>
    /// Handles permissions for files.
    /// </summary>
    public abstract class FilePermissionHandler
    {
        /// <summary>
        /// Determines if the group has permission on specified file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="grantAccessTo">To which group access will be granted.</param>
        /// <param name="permission">The file permission.</param>
        /// <param name="errorMessage">Error message, if operation failed.</param>
        /// <returns><c>true</c>, if group has permission. <c>false</c> in any other case.</returns>
        public static bool HasPermission(string filePath, WellKnownSidType grantAccessTo, FileSystemRights permission, out string errorMessage)
        {
            return HasPermission(filePath, SecurityIdentifierConverter.ConvertToSecurityIdentifier(grantAccessTo), permission, out errorMessage);
        }

        /// <summary>
        /// Determines if the group has permission on specified file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="grantAccessTo">To which group access will be granted.</param>
        /// <param name="permission">The file permission.</param>
        /// <param name="errorMessage">Error message, if operation failed.</param>
        /// <returns><c>true</c>, if group has permission. <c>false</c> in any other case.</returns>
        public static bool HasPermission(string filePath, SecurityIdentifier grantAccessTo, FileSystemRights permission, out string errorMessage)
        {
            // Cleared up front so a true result never carries a stale message.
            errorMessage = string.Empty;

            try
            {
                Assertion.NotNullOrWhiteSpace(filePath, () => filePath);

                var fi = new FileInfo(filePath);
                var accessControlList = fi.GetAccessControl(AccessControlSections.Access);

                var allowed = false;
                var denied = false;

                var accountSecurityIdentifier = SecurityIdentifierConverter.ConvertToAccount(grantAccessTo);
                // Rules are read as NTAccount identities so they can be compared with the
                // converted account, and inherited rules are included.
                var accessRules = accessControlList.GetAccessRules(true, true, typeof(NTAccount)).Cast<FileSystemAccessRule>();

                // The rule sequence is enumerated twice below, so it is materialized once unless
                // it is already a list.
                if (accessRules is IList<FileSystemAccessRule> == false)
                    accessRules = accessRules.ToList();

                // An allow counts only if a single rule holds every requested bit. For example,
                // asking for Read | Write is not met by two separate rules, one for Read and one
                // for Write.
                allowed = accessRules
                   .Where(w => w.AccessControlType == AccessControlType.Allow && Equals(w.IdentityReference, accountSecurityIdentifier))
                   .Any(a => (a.FileSystemRights & permission) == permission);

                // A deny that overlaps even one requested bit blocks the whole check.
                denied = accessRules
                   .Where(w => w.AccessControlType == AccessControlType.Deny && Equals(w.IdentityReference, accountSecurityIdentifier))
                   .Any(a => (a.FileSystemRights & permission) != 0);

                // A deny wins over any allow, matching how Windows evaluates access.
                return allowed && !denied;
            }
            catch (Exception ex)
            {
                // Any failure, including a missing file or an unresolvable account, yields false
                // together with a message, never an exception.
                errorMessage = ex.ToLogMessage("Error on checking whether '{0}' has permission '{1}' on file '{2}'.", grantAccessTo, permission, filePath);
                return false;
            }
        }

        /// <summary>
        /// Adds permission for the specified path. Or replaces existing one.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="grantAccessTo">To which group access will be granted.</param>
        /// <param name="permission">The file permission.</param>
        /// <param name="errorMessage">Error message, if operation failed.</param>
        public static void AddPermission(string filePath, WellKnownSidType grantAccessTo, FileSystemRights permission, out string errorMessage)
        {
            AddPermission(filePath, SecurityIdentifierConverter.ConvertToSecurityIdentifier(grantAccessTo), permission, out errorMessage);
        }

        /// <summary>
        /// Removes the specified permission from the path. Any denies are kept.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="grantAccessTo">To which group access will be granted.</param>
        /// <param name="permission">The file permission.</param>
        /// <param name="errorMessage">Error message, if operation failed.</param>
        public static void RemovePermission(string filePath, WellKnownSidType grantAccessTo, FileSystemRights permission, out string errorMessage)
        {
            RemovePermission(filePath, SecurityIdentifierConverter.ConvertToSecurityIdentifier(grantAccessTo), permission, out errorMessage);
        }

        /// <summary>
        /// Adds permission for the specified path. Or replaces existing one.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="grantAccessTo">To which group access will be granted.</param>
        /// <param name="permission">The file permission.</param>
        /// <param name="errorMessage">Error message, if operation failed.</param>
        public static void AddPermission(string filePath, SecurityIdentifier grantAccessTo, FileSystemRights permission, out string errorMessage)
        {
            try
            {
                Assertion.NotNullOrWhiteSpace(filePath, () => filePath);

                // Overlapping deny rules are cleared first; otherwise they would still override
                // the allow added next.
                ReliableRemoveAccessRules(filePath, grantAccessTo, permission, AccessControlType.Deny, out errorMessage);

                if (!string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = string.Format("Adding permission failed. Unable to remove denying access rules on folder '{0}'. Grantee: '{1}'. Permission: '{2}'. {3}", filePath, grantAccessTo, permission, errorMessage);
                    return;
                }

                // InheritanceFlags.None means the allow applies only to this object, not to
                // children.
                AddAccessRule(filePath, grantAccessTo, permission, InheritanceFlags.None, AccessControlType.Allow, out errorMessage);

                if (string.IsNullOrEmpty(errorMessage)) return;

                errorMessage = string.Format("Adding permission failed. Unable to add access rule on file '{0}'. Grantee: '{1}'. Permission: '{2}'. {3}.", filePath, grantAccessTo, permission, errorMessage);
            }
            catch (Exception ex)
            {
                errorMessage = ex.ToLogMessage("Error on adding permission on file '{0}'. Grantee: '{1}'. Permission: '{2}'.", filePath, grantAccessTo, permission);
            }
        }

        /// <summary>
        /// Removes the specified permission from the path. Any denies are kept.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="grantAccessTo">To which group access will be granted.</param>
        /// <param name="permission">The file permission.</param>
        /// <param name="errorMessage">Error message, if operation failed.</param>
        public static void RemovePermission(string filePath, SecurityIdentifier grantAccessTo, FileSystemRights permission, out string errorMessage)
        {
            try
            {
                Assertion.NotNullOrWhiteSpace(filePath, () => filePath);

                // Only allow rules are removed, so any deny rules for the grantee stay in force.
                ReliableRemoveAccessRules(filePath, grantAccessTo, permission, AccessControlType.Allow, out errorMessage);

                if (string.IsNullOrEmpty(errorMessage)) return;

                errorMessage = string.Format("Unable to remove access rules on file '{0}'. Grantee: '{1}'. Permission: '{2}'. {3}", filePath, grantAccessTo, permission, errorMessage);
            }
            catch (Exception ex)
            {
                errorMessage = ex.ToLogMessage("Error on removing permission on file '{0}'. Grantee: '{1}'. Permission: '{2}'.", filePath, grantAccessTo, permission);
            }
        }

        /// <summary>
        /// Adds permission on path (recursive).
        /// </summary>
        /// <param name="filePath">The path (folder).</param>
        /// <param name="grantAccessTo">To which group access will be granted.</param>
        /// <param name="permission">The file permission.</param>
        /// <param name="errorMessage">Error message, if operation failed.</param>
        public static void AddPermissionRecursively(string filePath, WellKnownSidType grantAccessTo, FileSystemRights permission, out string errorMessage)
        {
            AddPermissionRecursively(filePath, SecurityIdentifierConverter.ConvertToSecurityIdentifier(grantAccessTo), permission, out errorMessage);
        }

        /// <summary>
        /// Adds permission on path (recursive).
        /// </summary>
        /// <param name="filePath">The path (folder).</param>
        /// <param name="securityIdentifier">To which group access will be granted.</param>
        /// <param name="permission">The file permission.</param>
        /// <param name="errorMessage">Error message, if operation failed.</param>
        /// <remarks>SecurityIdentifier is converted temporarily to NTAccount. SecurityIdentifier does not work, since it does not allow to compare IdentityReference Type.</remarks>
        public static void AddPermissionRecursively(string filePath, SecurityIdentifier securityIdentifier, FileSystemRights permission, out string errorMessage)
        {
            try
            {
                Assertion.NotNullOrWhiteSpace(filePath, () => filePath);
                Assertion.NotNull(securityIdentifier, () => securityIdentifier);

                // Only denies set directly on this path are cleared; denies on child items are
                // left in place.
                ReliableRemoveAccessRules(filePath, securityIdentifier, permission, AccessControlType.Deny, out errorMessage);

                if (!string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = string.Format("Adding permission recursively failed. Unable to remove denying access rules from folder '{0}'. Grantee: '{1}'. Permission: '{2}'. {3}", filePath, securityIdentifier, permission, errorMessage);
                    return;
                }

                // ContainerInherit | ObjectInherit makes the allow flow to subfolders and files
                // beneath the folder.
                AddAccessRule(filePath, securityIdentifier, permission, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, AccessControlType.Allow, out errorMessage);

                if (string.IsNullOrEmpty(errorMessage)) return;

                errorMessage = string.Format("Adding permission recursively failed. Unable to add access rule on file '{0}'. Grantee: '{1}'. Permission: '{2}'. {3}.", filePath, securityIdentifier, permission, errorMessage);
            }
            catch (Exception ex)
            {
                errorMessage = ex.ToLogMessage("Error on adding permission recursively on file '{0}'. Grantee: '{1}'. Permission: '{2}'.", filePath, securityIdentifier, permission);
            }
        }

        /// <summary>
        /// Adds a denying access rule for the specified permission on the path.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="grantAccessTo">To which group access will be denied.</param>
        /// <param name="permission">The file permission.</param>
        /// <param name="errorMessage">Error message, if operation failed.</param>
        public static void AddDenial(string filePath, WellKnownSidType grantAccessTo, FileSystemRights permission, out string errorMessage)
        {
            try
            {
                Assertion.NotNullOrWhiteSpace(filePath, () => filePath);

                // Unlike AddPermission, existing allow rules are not removed; the deny overrides
                // them anyway because it sorts first.
                AddAccessRule(filePath, grantAccessTo, permission, InheritanceFlags.None, AccessControlType.Deny, out errorMessage);

                if (string.IsNullOrEmpty(errorMessage)) return;

                errorMessage = string.Format("Adding denial failed. Unable to add denying access rule on folder '{0}'. Grantee: '{1}'. Permission: '{2}'. {3}", filePath, grantAccessTo, permission, errorMessage);
            }
            catch (Exception ex)
            {
                errorMessage = ex.ToLogMessage("Error on adding denial on file '{0}'. Grantee: '{1}'. Permission: '{2}'.", filePath, grantAccessTo, permission);
            }
        }

        /// <summary>
        /// Adds permission for the specified path. Or replaces existing one.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="grantAccessTo">To which group access will be granted.</param>
        /// <param name="permission">The file permission.</param>
        /// <param name="errorMessage">Error message, if operation failed.</param>
        private static void AddAccessRule(object filePath, WellKnownSidType grantAccessTo, FileSystemRights permission, InheritanceFlags inheritanceFlags, AccessControlType accessControlType, out string errorMessage)
        {
            // Empty message signals success to callers, which test it with IsNullOrEmpty.
            errorMessage = string.Empty;

            try
            {
                Assertion.NotNullOrWhiteSpace((string)filePath, () => (string)filePath);

                var fi = new FileInfo((string)filePath);
                var accessControlList = fi.GetAccessControl();

                // Windows rejects adding rules to a non-canonical DACL, so explicit-deny-first
                // order is restored before the new rule is added.
                if (!accessControlList.AreAccessRulesCanonical)
                {
                    CanonicalizeDacl(accessControlList);
                }

                // The rule is built from an account name rather than a SID so it compares like the
                // NTAccount rules already in the list.
                var accessRule = new FileSystemAccessRule(SecurityIdentifierConverter.ConvertToAccountName(grantAccessTo), permission, inheritanceFlags, PropagationFlags.None, accessControlType);

                accessControlList.AddAccessRule(accessRule);

                fi.SetAccessControl(accessControlList);
            }
            catch (Exception ex)
            {
                errorMessage = ex.ToLogMessage("Error on adding access rule on folder '{0}'. Grantee: '{1}'. Permission: '{2}'.", filePath, grantAccessTo, permission);
            }
        }

        /// <summary>
        /// Adds permission for the specified path. Or replaces existing one.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="securityIdentifier">To which group access will be granted.</param>
        /// <param name="permission">The file permission.</param>
        /// <param name="errorMessage">Error message, if operation failed.</param>
        /// <remarks>SecurityIdentifier is converted temporarily to NTAccount. SecurityIdentifier does not work, since it does not allow to compare IdentityReference Type.</remarks>
        private static void AddAccessRule(object filePath, object securityIdentifier, FileSystemRights permission, InheritanceFlags inheritanceFlags, AccessControlType accessControlType, out string errorMessage)
        {
            // Empty message signals success to callers, which test it with IsNullOrEmpty.
            errorMessage = string.Empty;

            try
            {
                Assertion.NotNullOrWhiteSpace((string)filePath, () => (string)filePath);

                // A folder takes a DirectorySecurity, which accepts inheritance flags; a file a FileSecurity.
                var isDirectory = Directory.Exists((string)filePath);
                var accessControlList = isDirectory ? (FileSystemSecurity)Directory.GetAccessControl((string)filePath) : File.GetAccessControl((string)filePath);

                // Same canonical-order precondition as the WellKnownSidType overload:
                // AddAccessRule throws on an out-of-order DACL.
                if (!accessControlList.AreAccessRulesCanonical)
                {
                    CanonicalizeDacl(accessControlList);
                }

                var accessRule = new FileSystemAccessRule(SecurityIdentifierConverter.ConvertToAccountName((SecurityIdentifier)securityIdentifier), permission, inheritanceFlags, PropagationFlags.None, accessControlType);

                accessControlList.AddAccessRule(accessRule);

                if (isDirectory)
                    Directory.SetAccessControl((string)filePath, (DirectorySecurity)accessControlList);
                else
                    File.SetAccessControl((string)filePath, (FileSecurity)accessControlList);
            }
            catch (Exception ex)
            {
                errorMessage = ex.ToLogMessage("Error on adding access rule on file '{0}'. Sid: '{1}'. Permission: '{2}'.", filePath, securityIdentifier, permission);
            }
        }

        private static void ReliableRemoveAccessRules(object filePath, WellKnownSidType grantAccessTo, FileSystemRights permission, AccessControlType accessControlType, out string errorMessage)
        {
            ReliableRemoveAccessRules(filePath, SecurityIdentifierConverter.ConvertToSecurityIdentifier(grantAccessTo), permission, accessControlType, out errorMessage);
        }

        private static void ReliableRemoveAccessRules(object filePath, object securityIdentifier, FileSystemRights permission, AccessControlType accessControlType, out string errorMessage)
        {
            try
            {
                Assertion.NotNullOrWhiteSpace((string)filePath, () => (string)filePath);
                Assertion.NotNull(securityIdentifier, () => securityIdentifier);

                RemoveAccessRules(filePath, securityIdentifier, permission, accessControlType, out errorMessage);

                if (!string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = "Unable to reliably remove access rules. " + errorMessage;
                    return;
                }

                // Re-reads the ACL from disk after removal to confirm that no matching rule
                // survives, for example one the in-memory removal did not reach.
                var account = SecurityIdentifierConverter.ConvertToAccount((SecurityIdentifier)securityIdentifier);

                var accessControlList = new FileInfo(((string)filePath)).GetAccessControl();
                // Identity references are translated to NTAccount so that they compare with the
                // converted account; both explicit and inherited rules are checked.
                var specifiedAccessRulesExist = accessControlList.GetAccessRules(true, true, typeof(NTAccount)).Cast<FileSystemAccessRule>()
                   .ToList()
                   .Where(w => w.IdentityReference == account && (w.FileSystemRights & permission) != 0)
                   .Any(a => a.AccessControlType == accessControlType);

                // Success means no rule of this type for this account still overlaps the
                // permission.
                if (specifiedAccessRulesExist == false) return;

                errorMessage = string.Format("Reliably removing access rules for user '{0}' did not work. Access rules are still set. Permission: '{1}'. ACL type: '{2}'.", account.Value, permission, accessControlType);
            }
            catch (Exception ex)
            {
                errorMessage = ex.ToLogMessage("Error on reliably removing access rules on folder '{0}'. Sid: '{1}'. Permission: '{2}'.", filePath, securityIdentifier, permission);
            }
        }

        /// <summary>
        /// Removes the access rules.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="securityIdentifier">The group identifier.</param>
        /// <param name="permission">The permission.</param>
        /// <param name="accessControlType">Type of the access control.</param>
        private static void RemoveAccessRules(object filePath, object securityIdentifier, FileSystemRights permission, AccessControlType accessControlType, out string errorMessage)
        {
            // Empty message signals success to callers, which test it with IsNullOrEmpty.
            errorMessage = string.Empty;

            try
            {
                Assertion.NotNullOrWhiteSpace((string)filePath, () => (string)filePath);
                Assertion.NotNull(securityIdentifier, () => securityIdentifier);

                var accountSecurityIdentifier = SecurityIdentifierConverter.ConvertToAccount((SecurityIdentifier)securityIdentifier);

                var fi = new FileInfo((string)filePath);
                var accessControlList = fi.GetAccessControl();

                // Removing rules also requires a canonical DACL, so the order is repaired before
                // any ModifyAccessRule call.
                if (!accessControlList.AreAccessRulesCanonical)
                {
                    CanonicalizeDacl(accessControlList);
                }

                // Matches any rule of the given type that shares at least one bit with the
                // permission. For example, clearing Write also removes a rule for FullControl,
                // since the two overlap.
                var explicitAccessRules = accessControlList.GetAccessRules(true, true, typeof(NTAccount)).Cast<FileSystemAccessRule>()
                   .Where(w => w.IdentityReference == accountSecurityIdentifier && w.AccessControlType == accessControlType && (w.FileSystemRights & permission) != 0)
                   .ToList();

                var removed = false;

                // Stops at the first rule that cannot be removed and returns before
                // SetAccessControl, so a partial removal is never written to disk.
                foreach (var accessRule in explicitAccessRules)
                {
                    accessControlList.ModifyAccessRule(AccessControlModification.Remove, accessRule, out removed);

                    if (!removed)
                    {
                        errorMessage = string.Format("Unable to remove access rule '{0}' from folder '{1}'. Grantee: '{2}'.", accessRule.FileSystemRights, filePath, accountSecurityIdentifier.Value);
                        return;
                    }
                }

                // Skips the write when nothing matched, leaving the file's security descriptor
                // untouched.
                if (explicitAccessRules.Any())
                {
                    fi.SetAccessControl(accessControlList);
                }
            }
            catch (Exception ex)
            {
                errorMessage = ex.ToLogMessage("Error on removing access rules from folder '{0}'. Sid: '{1}'. Permission: '{2}'.", filePath, securityIdentifier, permission);
            }
        }

        /// <summary>
        /// Fixes the object Security specified as parameter by putting all explicit Access Rules first.
        /// </summary>
        /// <param name="objectSecurity">The object Security.</param>
        private static void CanonicalizeDacl(object objectSecurity)
        {
            // The cast runs before the null check; a null argument passes the cast as null and is
            // then rejected below.
            var accessControl = (ObjectSecurity)objectSecurity;

            if (objectSecurity == null)
            {
                throw new ArgumentNullException("objectSecurity");
            }

            // Rebuilds the DACL from its SDDL text so ACEs can be reordered freely; FileSecurity
            // itself only exposes rules, not their raw order.
            var descriptor = new RawSecurityDescriptor(accessControl.GetSecurityDescriptorSddlForm(AccessControlSections.Access));

            var explicitDeniedObjectList = new List<CommonAce>();
            var explicitDeniedDirectList = new List<CommonAce>();
            var inheritedList = new List<CommonAce>();
            var explicitAllowedDirectList = new List<CommonAce>();
            var explicitAllowedObjectList = new List<CommonAce>();

            // Inherited ACEs are kept in their existing relative order and placed last, after all
            // explicit entries.
            foreach (CommonAce ace in descriptor.DiscretionaryAcl)
            {
                // The Inherited flag is tested first, so an inherited deny still goes to the
                // inherited group, never ahead of explicit allows.
                if ((ace.AceFlags & AceFlags.Inherited) == AceFlags.Inherited)
                {
                    inheritedList.Add(ace);
                    continue;
                }

                var aceType = ace.AceType;
                switch (aceType)
                {
                    case AceType.AccessAllowed:
                        explicitAllowedDirectList.Add(ace);
                        break;
                    case AceType.AccessDenied:
                        explicitDeniedDirectList.Add(ace);
                        break;
                    case AceType.AccessAllowedObject:
                        explicitAllowedObjectList.Add(ace);
                        break;
                    case AceType.AccessDeniedObject:
                        explicitDeniedObjectList.Add(ace);
                        break;
                    default:
                        break;
                }
            }

            // Capacity is only a hint; InsertAce grows the list as needed.
            RawAcl newDacl = new RawAcl(descriptor.DiscretionaryAcl.Revision, descriptor.DiscretionaryAcl.Count);

            // Shared insertion index across the five passes, so each group is appended right after
            // the previous one.
            int aceIndex = 0;

            // 1. Denied Direct
            explicitDeniedDirectList.ForEach((CommonAce x) =>
            {
                newDacl.InsertAce(aceIndex++, x);
            });

            // 2. Denied Object
            explicitDeniedObjectList.ForEach((CommonAce x) =>
            {
                newDacl.InsertAce(aceIndex++, x);
            });

            // 3. Allowed Direct
            explicitAllowedDirectList.ForEach((CommonAce x) =>
            {
                newDacl.InsertAce(aceIndex++, x);
            });

            // 4. Allowed Object
            explicitAllowedObjectList.ForEach((CommonAce x) =>
            {
                newDacl.InsertAce(aceIndex++, x);
            });

            // 5. Inherited
            inheritedList.ForEach((CommonAce x) =>
            {
                newDacl.InsertAce(aceIndex++, x);
            });

            // Every ACE in the old DACL must land in exactly one bucket. An ACE whose type matched
            // none of the four cases was dropped, so the count falls short and the reorder is
            // refused rather than silently losing that entry.
            if (aceIndex != descriptor.DiscretionaryAcl.Count)
            {
                throw new InvalidOperationException("The DACL cannot be canonicalized since it would potentially result in a loss of information");
            }

            descriptor.DiscretionaryAcl = newDacl;
            // Writes only the Access section back into the in-memory object; the caller still has
            // to call SetAccessControl to persist it.
            accessControl.SetSecurityDescriptorSddlForm(descriptor.GetSddlForm(AccessControlSections.Access), AccessControlSections.Access);
        }
    }
}
