using System.Security.AccessControl;

namespace VelnoLin.Infrastructure.Core.IO
{
    /// <summary>
    /// Describes the file system rights granted to a Windows account on a share.
    /// </summary>
    public class ShareCredentialDescriptor
    {
        /// <summary>
        /// A FileSystemRights flags value; its default is zero, meaning no rights, until a caller
        /// sets it.
        /// </summary>
        private FileSystemRights _fsRights;

        /// <summary>
        /// Gets or sets the <see cref="FileSystemRights"/>.
        /// </summary>
        public FileSystemRights FileSystemRights
        {
            get => _fsRights;
            set => _fsRights = value;
        }

        /// <summary>
        /// May stay null, in which case ToString prints an empty account between the quotes.
        /// </summary>
        private WindowsAccountDescriptor? _accountDescriptor;

        /// <summary>
        /// Gets or sets the <see cref="Infrastructure.Core.IO.WindowsAccountDescriptor"/>.
        /// </summary>
        public WindowsAccountDescriptor? WindowsAccountDescriptor
        {
            get => _accountDescriptor;
            set => _accountDescriptor = value;
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            // Flags enums format as a comma-separated list of names, so combined rights stay
            // readable here.
            return
                $"Windows account descriptor: '{WindowsAccountDescriptor}'. Filesystem rights: '{FileSystemRights}'.";
        }
    }
}
