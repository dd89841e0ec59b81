using System;
using System.Threading.Tasks;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace VelnoLin.Tools.Extensions
{
    /// <summary>
    /// IO operations extensions
    /// </summary>
    public static class DirectoryExtensions
    {
        /// <summary>
        /// Checks if the current running user has permission to write to a directory
        /// </summary>
        /// <param name="directory">The path the directory</param>
        public static bool HasWritePermissionOnDirectory(this string directory)
        {
            bool isWritable = false;

            try
            {
                DirectorySecurity directorySecurity = Directory.GetAccessControl(directory);
                // Rules are read as SIDs, explicit and inherited alike, and only rules for the
                // current user or one of its groups count.
                AuthorizationRuleCollection rules = directorySecurity.GetAccessRules(true, true, typeof(SecurityIdentifier));
                WindowsIdentity currentUser = WindowsIdentity.GetCurrent();
                foreach (FileSystemAccessRule rule in rules)
                {
                    if (!rule.IdentityReference.Equals(currentUser.User)
                        && (currentUser.Groups == null || !currentUser.Groups.Contains(rule.IdentityReference)))
                        continue;
                    // A rule counts only if it carries every bit of Write; a rule granting part of
                    // Write is skipped.
                    if ((rule.FileSystemRights & FileSystemRights.Write) == FileSystemRights.Write)
                    {
                        // One Deny among the rules decides at once, whatever Allow rules came
                        // before it.
                        if (rule.AccessControlType == AccessControlType.Deny)
                            return false;

                        isWritable = true;
                    }
                }
                
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            catch (InvalidOperationException)
            {
                return false;
            }

            // Stays false when no rule carries Write, so an empty rule list reads as not writable.
            return isWritable;
        }

        /// <summary>
        /// Checks a directory for reachability within a certain timespan.
        /// </summary>
        /// <param name="path">The path the directory</param>
        /// <param name="timeOutInMs">Specified time span in milliseconds that is after the connection should no longer be in process. Standard time span is 150 ms.</param>
        public static bool CheckDirectoryWithTimeout(this string path, int timeOutInMs = 150)
        {
            // The check runs on its own task so a slow network path cannot hold the caller past
            // the timeout.
            var task = new Task<bool>(() =>
            {
                try
                {
                    return new DirectoryInfo(path).Exists;
                }
                catch
                {
                    return false;
                }
            });

            task.Start();
            // On timeout the task keeps running in the background and its result is dropped; the
            // caller sees false.
            if (task.Wait(timeOutInMs))
                return task.Result;
            else
                return false;
        }
    }
}
