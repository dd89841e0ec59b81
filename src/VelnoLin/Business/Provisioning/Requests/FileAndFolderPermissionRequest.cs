/*
 * Bundles the folder credential, folder inheritance and file credential arrays that a permission
 * action step reads through IFileAndFolderPermission. It rejects a null for any of the three at
 * construction and hands log formatting to LogMessageExtensions.
 */
namespace VelnoLin.Business.Provisioning.Requests {
    using System;

    using Contracts;

    using Extensions;

    using JobEngine.ActionSteps;

    using Model;

    public class FileAndFolderPermissionRequest : IActionRequest, IFileAndFolderPermission {
        private readonly CredentialDescriptor[]    _folderCredentialDescriptors;
        /// <summary>
        /// Not readonly, unlike the other two arrays, because the
        /// FolderCredentialInheritanceDescriptors setter can replace it after construction.
        /// </summary>
        private CredentialInheritanceDescriptor[]    _folderCredentialInheritanceDescriptors;
        private readonly FileCredentialDescriptor[]    _fileCredentialDescriptors;

        public FileAndFolderPermissionRequest(CredentialDescriptor[]    folderCredentialDescriptors, 
                                              CredentialInheritanceDescriptor[]    folderCredentialInheritanceDescriptors, FileCredentialDescriptor[] fileCredentialDescriptors) {
            this._folderCredentialDescriptors = folderCredentialDescriptors ?? throw new ArgumentNullException(nameof(folderCredentialDescriptors));
            this._fileCredentialDescriptors = fileCredentialDescriptors ?? throw new ArgumentNullException(nameof(fileCredentialDescriptors));
            // This goes through the property setter, and the null check is made only here, so a
            // later assignment through the property is not checked.
            this.FolderCredentialInheritanceDescriptors = folderCredentialInheritanceDescriptors ?? throw new ArgumentNullException(nameof(folderCredentialInheritanceDescriptors));
        }

        public CredentialDescriptor[]    FolderCredentialDescriptors => this._folderCredentialDescriptors;

        public CredentialInheritanceDescriptor[] FolderCredentialInheritanceDescriptors {
            get => this._folderCredentialInheritanceDescriptors;
            set => this._folderCredentialInheritanceDescriptors = value;
        }

        public FileCredentialDescriptor[] FileCredentialDescriptors => this._fileCredentialDescriptors;
        public string ToLogMessageInternal() {
            // The cast makes the call bind to the IFileAndFolderPermission overload of the log
            // formatter.
            return LogMessageExtensions.ToLogMessageInternal((IFileAndFolderPermission)this);
        }
    }
}
