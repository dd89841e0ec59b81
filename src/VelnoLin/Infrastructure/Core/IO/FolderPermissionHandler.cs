using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Infrastructure.Core.IO
{
    /// <summary>
    /// Handles permissions for folders: those of <see cref="FilePermissionHandler"/>, whose
    /// recursive rules inherit to subfolders and files, and the folder's inheritance.
    /// </summary>
    public abstract class FolderPermissionHandler : FilePermissionHandler
    {
        /// <summary>
        /// Lets the folder (and, if recursive, everything below it) inherit the rules of its parent,
        /// removing the explicit rules first if asked to.
        /// </summary>
        public static void EnableInheritanceOnFolder(string folder, bool removeExplicitPrivileges, bool recursive, out string errorMessage)
        {
            errorMessage = string.Empty;
            try
            {
                var directory = new DirectoryInfo(folder);
                var security = directory.GetAccessControl(AccessControlSections.Access);
                EnableInheritance(security, removeExplicitPrivileges);
                directory.SetAccessControl(security);

                if (!recursive)
                    return;

                foreach (var subdirectory in directory.EnumerateDirectories("*", SearchOption.AllDirectories))
                {
                    var subdirectorySecurity = subdirectory.GetAccessControl(AccessControlSections.Access);
                    EnableInheritance(subdirectorySecurity, removeExplicitPrivileges);
                    subdirectory.SetAccessControl(subdirectorySecurity);
                }

                foreach (var file in directory.EnumerateFiles("*", SearchOption.AllDirectories))
                {
                    var fileSecurity = file.GetAccessControl(AccessControlSections.Access);
                    EnableInheritance(fileSecurity, removeExplicitPrivileges);
                    file.SetAccessControl(fileSecurity);
                }
            }
            catch (Exception ex)
            {
                errorMessage = ex.ToLogMessage("Error on enabling inheritance on folder '{0}'.", folder);
            }
        }

        private static void EnableInheritance(FileSystemSecurity security, bool removeExplicitPrivileges)
        {
            security.SetAccessRuleProtection(false, false);
            if (!removeExplicitPrivileges)
                return;

            foreach (FileSystemAccessRule rule in security.GetAccessRules(true, false, typeof(SecurityIdentifier)))
                security.RemoveAccessRuleSpecific(rule);
        }
    }
}
