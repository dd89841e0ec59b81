/*
 * Decides whether the current Windows identity may read an existing directory or file by reading
 * its access rules, inherited ones included, keyed by security identifier. Both public checks
 * return false when the path is missing or any step throws. Otherwise CheckAccessRights keeps the
 * rules naming the current user or one of its groups and weighs their ReadData grants.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;

namespace VelnoLin.Tools.Extensions.IO
{
	public static class AccessControlHelpers
	{
		/// <summary>
		/// Determines whether or not the directory is accessible.
		/// </summary>
		public static bool IsAccessibleDirectory(this string path)
		{
			bool retVal;

			try
			{
				if (Directory.Exists(path))
					retVal = CheckAccessRights((new DirectoryInfo(path).GetAccessControl()).GetAccessRules(true, true, typeof(SecurityIdentifier)));
				else
					retVal = false;
			}
			catch
			{
				retVal = false;
			}

			return retVal;
		}

        private static bool CheckAccessRights(object accessRules)
        {
            // Keeps only file-system rules for the current user or groups, grouped by allow or
            // deny so each kind is checked separately.
            var rules = ((AuthorizationRuleCollection) accessRules).OfType<FileSystemAccessRule>().Where(rule => RuleAffectsCurrentIdentity(rule)).ToLookup(rule => rule.AccessControlType);

            bool allow = rules[AccessControlType.Allow].Any(rule => rule.FileSystemRights.HasFlag(FileSystemRights.ReadData));
            bool deny = rules[AccessControlType.Deny].Any(rule => rule.FileSystemRights.HasFlag(FileSystemRights.ReadData));
            // Deny wins: a ReadData allow through a group plus a ReadData deny for the user gives
            // false, and no allow at all also gives false.
            if (allow)
                return !deny;
            return false;
        }

        private static bool RuleAffectsCurrentIdentity(object rule)
        {
            var currentIdentity = WindowsIdentity.GetCurrent();
            bool isCurrentUser = currentIdentity.User == ((AuthorizationRule) rule).IdentityReference;
            bool isInCurrentGroups = false;
            // When Groups is null, only the user's own identifier can match.
            if (currentIdentity.Groups != null)
                isInCurrentGroups = currentIdentity.Groups.Contains(((AuthorizationRule) rule).IdentityReference);
            return isCurrentUser | isInCurrentGroups;
        }

        /// <summary>
		/// Determines whether or not the file is accessible.
		/// </summary>
		public static bool IsAccessibleFile(this string path)
		{
			bool retVal;

			try
			{
				if (!File.Exists(path))
					retVal = false;
				else
					retVal = CheckAccessRights(new FileInfo(path).GetAccessControl().GetAccessRules(true, true, typeof(SecurityIdentifier)));
				return retVal;
            }
			catch
			{
				return false;
			}
		}

	}
}
