/*
 * Applies a file-and-folder permission request in fixed stages: validate the request, create the
 * folders flagged for creation, set inheritance on folders, then add or remove access rules on
 * folders and finally on files. A folder creation failure throws and stops the run. In the later
 * stages, each failure for a single descriptor is collected as a warning or error string and the
 * loop moves on. The private helpers each turn a Windows account descriptor into a security
 * identifier before calling the folder or file permission handler, and report failure as a
 * returned message rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Business.Provisioning.Validators;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.Core.IO;

namespace VelnoLin.Business.Provisioning.Operations
{
    /// <summary>
    /// Declared abstract with only static members, so callers use it through
    /// CheckSetFileAndFolderPermission rather than through an instance.
    /// </summary>
    public abstract class FileAndFolderPermissionOperations
    {
        /// <summary>
        /// The warnings and errors outputs are assigned only when every stage returns, so a thrown
        /// ProvisioningException or OperationCanceledException leaves the caller without either
        /// list. An empty errors collection means no handler or account conversion reported a
        /// failure.
        /// </summary>
        public static void CheckSetFileAndFolderPermission(           
            IFileAndFolderPermission permission,            
            out IReadOnlyCollection<string> warnings,
            out IReadOnlyCollection<string> errors,            
            CancellationToken cancellationToken)
        {
            Assertion.NotNull(permission, "permission");
            Assertion.NotNull(permission.FileCredentialDescriptors, "permission.FileCredentialDescriptors");
            Assertion.NotNull(permission.FolderCredentialDescriptors, "permission.FolderCredentialDescriptors");
            Assertion.NotNull(permission.FolderCredentialInheritanceDescriptors, "permission.FolderCredentialInheritanceDescriptors");

            var errorList = new List<string>();
            var warningList = new List<string>();

            // Cancellation is checked only between stages; once a stage starts, it runs through
            // all of its descriptors.
            cancellationToken.ThrowIfCancellationRequested();
            FolderPermissionValidation.Assert(permission);

            // Runs before the inheritance and permission stages so that those stages find the
            // folders present; because it throws instead of collecting errors, a creation failure
            // happens before any access rule is changed.
            CreateFoldersIfNotExists(permission);

            cancellationToken.ThrowIfCancellationRequested();
            SetInheritanceOnSpecificFolders(permission.FolderCredentialInheritanceDescriptors, warningList, errorList);

            cancellationToken.ThrowIfCancellationRequested();           
            SetPermissionOnSpecificFolders(permission.FolderCredentialDescriptors, warningList, errorList);

            cancellationToken.ThrowIfCancellationRequested();
            SetPermissionOnSpecificFiles(permission.FileCredentialDescriptors, warningList, errorList);
           
            warnings = warningList;
            errors = errorList;
        }

        private static void CreateFoldersIfNotExists(IFileAndFolderPermission request)
        {            
            // Both descriptor lists are merged, so a folder named in both is checked twice, and
            // the second check finds it already created.
            foreach (var path in request.FolderCredentialDescriptors.Where(x => x.CreateFolderIfNotExists).Select(x => x.Folder)
                .Concat(request.FolderCredentialInheritanceDescriptors.Where(x => x.CreateFolderIfNotExists).Select(x => x.Folder)))
            {
                string error;
                var exists = FolderHandler.ReliableExists(new LocalPathName(path, true), out error);
                // A non-empty error throws regardless of the returned exists value.
                if (!string.IsNullOrEmpty(error))
                {
                    throw new ProvisioningException("Cannot reliably check whether the folder '" + path + "' exists. " + error);
                }

                if (exists)
                    continue;

                FolderHandler.CreateFolder(path, out error);
                if (!string.IsNullOrEmpty(error))
                {
                    throw new ProvisioningException("Cannot create folder '" + path + "'. " + error);
                }
            }
        }

        /// <summary>
        /// Folders that FolderHandler rejects for inheritance are skipped with a warning, and
        /// handler failures become errors, so one bad folder does not stop the rest.
        /// </summary>
        private static void SetInheritanceOnSpecificFolders(IEnumerable<CredentialInheritanceDescriptor> descriptors, List<string> warnings, List<string> errors)
        {
            string error;
            foreach (var descriptor in descriptors)
            {
                // The checks and the handler call use the normalized path, while the messages
                // quote descriptor.Folder as given.
                var folder = new DirectoryInfo(FolderHandler.NormalizeFolderName(descriptor.Folder));
                if (!CanEnableInheritanceOnFolder(folder))
                {
                    warnings.Add(string.Format("Inheritance cannot be enabled for {0}, using {1}", descriptor.Folder, descriptor.InheritanceAdjustment));
                    continue;
                }

                // Only EnableInheritanceAndRemoveExplicitPrivileges strips explicit entries; any
                // other adjustment enables inheritance and keeps them.
                var removeExplicitPrivileges = descriptor.InheritanceAdjustment ==
                                               CredentialInheritance.EnableInheritanceAndRemoveExplicitPrivileges;
                FolderPermissionHandler.EnableInheritanceOnFolder(folder.FullName, removeExplicitPrivileges, descriptor.Recursive, out error);
                if (!error.IsNullOrEmpty())
                {
                    errors.Add(string.Format("Cannot set inheritance on folder '{0}', using {1}. {2}",
                        descriptor.Folder, descriptor.InheritanceAdjustment, error));
                }
            }
        }

        /// <summary>
        /// Remove descriptors revoke the rights and every other action adds them; a failure,
        /// including a failed account conversion, is recorded and the loop continues.
        /// </summary>
        private static void SetPermissionOnSpecificFolders(IEnumerable<CredentialDescriptor> descriptors, List<string> warnings, List<string> errors)
        {
            foreach (var descriptor in descriptors)
            {
                string error;
                if (descriptor.Action == CredentialAction.Remove)
                {
                    error = RemovePermissionOnFolder(descriptor.Folder, descriptor.WindowsAccountDescriptor,
                        descriptor.FileSystemRights);
                }
                else
                {
                    error = SetPermissionOnFolder(descriptor.Folder, descriptor.WindowsAccountDescriptor,
                        descriptor.FileSystemRights);
                }
                if (!error.IsNullOrEmpty())
                {
                    errors.Add("Cannot set permission on folder '" + descriptor.Folder + "'. " + error);
                }
            }
        }

        private static void SetPermissionOnSpecificFiles(IEnumerable<FileCredentialDescriptor> descriptors, List<string> warningList, List<string> errors)
        {
            foreach (var descriptor in descriptors)
            {
                // A missing file only adds a warning; the descriptor still goes on to the set or
                // remove call below.
                if (!File.Exists(descriptor.FilePath))
                {
                    warningList.Add("cannot apply permission on file '" + descriptor.FilePath + "' file does not exist");
                }
                String error;
                if (descriptor.Action == CredentialAction.Remove)
                {
                    error = RemovePermissionOnFile(descriptor.FilePath, descriptor.WindowsAccountDescriptor,
                        descriptor.FileSystemRights);
                }
                else
                {
                    error = SetPermissionOnFile(descriptor.FilePath, descriptor.WindowsAccountDescriptor,
                        descriptor.FileSystemRights);
                }
                if (!error.IsNullOrEmpty())
                {
                    errors.Add("Cannot set permission on file '" + descriptor.FilePath + "'. " + error);
                }
            }
        }
                
        /// <summary>
        /// Returns false for any folder that FolderHandler classifies as a root, Program Files or
        /// ProgramData folder.
        /// </summary>
        private static bool CanEnableInheritanceOnFolder(DirectoryInfo directoryInfo)
        {
            if (FolderHandler.IsRootFolder(directoryInfo))
                return false;

            if (FolderHandler.IsProgramFilesFolder(directoryInfo))
                return false;

            return !FolderHandler.IsProgramDataFolder(directoryInfo);
        }        

        /// <summary>
        /// Adds the rights for the identity to the folder through AddPermissionRecursively; callers
        /// treat a null or empty result as success and prefix any other result with the folder
        /// name.
        /// </summary>
        private static string SetPermissionOnFolder(string folder, WindowsAccountDescriptor windowsAccountDescriptor, FileSystemRights fileSystemRights)
        {
            SecurityIdentifier identity;
            string error;
            // A conversion failure returns before the folder is touched, and its message carries
            // both the account descriptor and the conversion error.
            if (!windowsAccountDescriptor.TryConvertToSecurityIdentifier(out identity, out error))
            {
                return string.Format("Cannot convert windows account descriptor '{0}' to security identifier. {1}",
                    windowsAccountDescriptor, error);
            }
            FolderPermissionHandler.AddPermissionRecursively(folder, identity, fileSystemRights, out error);
            return error;
        }

        /// <summary>
        /// The file counterpart of SetPermissionOnFolder, making a single AddPermission call on one
        /// file.
        /// </summary>
        private static string SetPermissionOnFile(string file, WindowsAccountDescriptor windowsAccountDescriptor, FileSystemRights fileSystemRights)
        {
            SecurityIdentifier identity;
            string error;
            if (!windowsAccountDescriptor.TryConvertToSecurityIdentifier(out identity, out error))
            {
                return string.Format("Cannot convert windows account descriptor '{0}' to security identifier. {1}",
                    windowsAccountDescriptor, error);
            }
            FilePermissionHandler.AddPermission(file, identity, fileSystemRights, out error);
            return error;
        }

        /// <summary>
        /// Revokes the given rights for the identity through RemovePermission; unlike the add path,
        /// it does not call a recursive variant.
        /// </summary>
        private static string RemovePermissionOnFolder(string folder, WindowsAccountDescriptor windowsAccountDescriptor, FileSystemRights fileSystemRights)
        {
            string error;

            SecurityIdentifier identity;
            if (!windowsAccountDescriptor.TryConvertToSecurityIdentifier(out identity, out error))
            {
                return string.Format("Cannot convert windows account descriptor '{0}' to security identifier. {1}",
                    windowsAccountDescriptor, error);
            }
            FolderPermissionHandler.RemovePermission(folder, identity, fileSystemRights, out error);
            return error;
        }

        /// <summary>
        /// Uses the same convert-then-remove sequence as RemovePermissionOnFolder, applied to a
        /// single file through FilePermissionHandler.
        /// </summary>
        private static string RemovePermissionOnFile(string file, WindowsAccountDescriptor windowsAccountDescriptor, FileSystemRights fileSystemRights)
        {
            string error;
            SecurityIdentifier identity;
            if (!windowsAccountDescriptor.TryConvertToSecurityIdentifier(out identity, out error))
            {
                return string.Format("Cannot convert windows account descriptor '{0}' to security identifier. {1}",
                    windowsAccountDescriptor, error);
            }
            FilePermissionHandler.RemovePermission(file, identity, fileSystemRights, out error);
            return error;
        }

        
    }
}
