using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading.Tasks;

namespace VelnoLin.Tools.Extensions
{
    /// <summary>
    /// Filepath operations extensions
    /// </summary>
    public static class FilepathExtensions
    {
        /// <summary>
        /// Checks if a file is read only
        /// </summary>
        /// <param name="filePath">Filepath of the file</param>
        /// <returns>True if read only</returns>
        public static bool IsFileReadOnly(this string filePath)
        {
            FileAttributes attributes = File.GetAttributes(filePath);
            return ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly);
        }

        /// <summary>     
        /// Checks if current user has write rights on a given file
        /// </summary>
        /// <param name="filePath">The path to the file</param>
        /// <returns>true if the current user has write permission to file</returns>
        public static bool HasCurrentUserPermissionToWriteOnFile(this string filePath)
        {
            bool isWritable = false;

            try
            {
                FileSystemSecurity security;
                // For a path that does not exist yet, the parent folder's rules decide whether the
                // file could be written.
                if (File.Exists(filePath))
                    security = File.GetAccessControl(filePath);
                else
                    security = Directory.GetAccessControl(Path.GetDirectoryName(filePath));

                // NTAccount makes identities readable names, but an account that cannot be
                // translated comes back as its SID string.
                var rules = security.GetAccessRules(true, true, typeof(NTAccount));

                var currentuser = new WindowsPrincipal(WindowsIdentity.GetCurrent());
                isWritable = false;
                foreach (FileSystemAccessRule rule in rules)
                {
                    if ((rule.FileSystemRights & FileSystemRights.Write) == 0)
                        continue;

                    SecurityIdentifier sid = null;
                    // The identity value may be a SID string instead of an account name
                    var s = rule.IdentityReference.Value;
                    // Such SID strings are looked up by SID, since a role check by name would not
                    // match them.
                    if (s.StartsWith("S-1-"))
                        sid = new SecurityIdentifier(s);

                    bool isInRole = sid != null
                        ? currentuser.IsInRole(sid)
                        : currentuser.IsInRole(rule.IdentityReference.Value);
                    // Rules for accounts or groups the current user is not in are ignored, so only
                    // rules that apply here decide.
                    if (!isInRole)
                        continue;

                    // Any matching Deny wins, even if an Allow for the same user came earlier.
                    if (rule.AccessControlType == AccessControlType.Deny)
                        return false;

                    isWritable = true;
                }
            }
            catch // lets assume there are no write rights
            {
                // Any failure, such as a missing folder or no right to read the rules, counts as
                // not writable.
                isWritable = false;
            }
            
            return isWritable;
        }

        /// <summary>
        /// Checks a filepath for reachability within a certain timespan.
        /// </summary>
        /// <param name="filePath">Filepath of the file</param>
        /// <param name="timeOutInMs">Specified time span in milliseconds that is after the connection should no longer be in process. Standard time span is 150 ms.</param>        
        /// <returns>True if file can be accessed</returns>
        public static bool CheckFilePathWithTimeout(this string filePath, int timeOutInMs = 150)
        {
            var task = new Task<bool>(() =>
            {
                try
                {
                    return new FileInfo(filePath).Exists;
                }
                catch
                {
                    return false;
                }
            });

            task.Start();
            // False means either missing or too slow to answer; the caller cannot tell which.
            if (task.Wait(timeOutInMs))
                return task.Result;
            else
                return false;
        }
    }
}
