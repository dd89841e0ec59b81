using System;
using System.Security.AccessControl;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Assertions;
using Newtonsoft.Json;
using System.Xml.Serialization;


namespace VelnoLin.Business.Provisioning.Model
{
    /// <summary>
    /// Describes credentials and its respective permission.
    /// </summary>
    public class CredentialDescriptor
    {
        /// <summary>
        /// May be null; ToString then prints an empty account between the quotes.
        /// </summary>
        private WindowsAccountDescriptor _windowsAccountDescriptor;

        /// <summary>
        /// A flags enum, so several rights can be combined, e.g. Read | Write.
        /// </summary>
        private FileSystemRights _fileSystemRights;

        private String _folder;

        /// <summary>
        /// Defaults to false, so a missing folder is not created unless this is set.
        /// </summary>
        private Boolean _createFolderIfNotExists;

        /// <summary>
        /// Left unset, this takes the enum's zero value.
        /// </summary>
        private CredentialAction _action;

        /// <summary>
        /// If there isn't already an account, create a new windows account based on the given
        /// information.
        /// </summary>
        /// <value>The windows account descriptor.</value>
        public WindowsAccountDescriptor WindowsAccountDescriptor
        {
            get { return _windowsAccountDescriptor; }
            set { _windowsAccountDescriptor = value; }
        }

        /// <summary>
        /// Gets or sets the file system rights e.g. read or write.
        /// </summary>
        /// <value>The file system rights.</value>
        public FileSystemRights FileSystemRights
        {
            get { return _fileSystemRights; }
            set { _fileSystemRights = value; }
        }

        /// <summary>
        /// Gets or sets the folder.
        /// </summary>
        /// <value>
        /// The folder name or path.
        /// </value>
        public String Folder
        {
            get { return _folder; }
            set { _folder = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the folder should be created if it does not exist.
        /// </summary>
        /// <value><c>true</c> if folder should be created; otherwise, <c>false</c>.</value>
        public Boolean CreateFolderIfNotExists
        {
            get { return _createFolderIfNotExists; }
            set { _createFolderIfNotExists = value; }
        }

        /// <summary>
        /// Defines whether an action is a folder or file system action.
        /// </summary>
        /// <value>
        /// The action.
        /// </value>
        public CredentialAction Action
        {
            get { return _action; }
            set { _action = value; }
        }

        #region Object functions

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override String ToString()
        {
            // Action is not part of this text, so two descriptors differing only in action log the
            // same.
            return string.Format("Windows account descriptor: '{0}'. ", WindowsAccountDescriptor) + string.Format("Filesystem rights: '{0}'. ", FileSystemRights) +
                   "Folder: '" + Folder + "'. " + string.Format("Create folder flag: '{0}'.", CreateFolderIfNotExists);
        }

        #endregion
    }
}
