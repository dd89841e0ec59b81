using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Security.AccessControl;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Business.Provisioning.Model
{
    /// <summary>
    /// Assertion extensions for <see cref="FileCredentialDescriptor"/>.
    /// </summary>
    public static class FileCredentialDescriptorExtensions
    {
        /// <summary>
        /// Asserts a list of <see cref="FileCredentialDescriptor"/>.
        /// </summary>
        /// <param name="credentialDescriptors"></param>
        public static void Assert(this IEnumerable<FileCredentialDescriptor> credentialDescriptors)
        {
            // A null sequence fails here, before any element is read.
            Assertion.NotNull(credentialDescriptors, () => credentialDescriptors);
            // Each element goes through the single-descriptor check below.
            credentialDescriptors.ForEach(Assert);
        }

        /// <summary>
        /// Asserts a <see cref="FileCredentialDescriptor"/>.
        /// </summary>
        /// <param name="credentialDescriptor"></param>
        public static void Assert(this FileCredentialDescriptor credentialDescriptor)
        {
            // A null element is dereferenced here, so it raises NullReferenceException rather than
            // an assertion failure.
            Assertion.NotNull(credentialDescriptor.WindowsAccountDescriptor, () => credentialDescriptor.WindowsAccountDescriptor);
            // Only the account and the path are required. FileSystemRights and Action are not
            // checked, so zero or default values pass.
            Assertion.NotNullOrEmpty(credentialDescriptor.FilePath, () => credentialDescriptor.FilePath);
        }
    }

    /// <summary>
    /// Credential descriptor for <see cref="ICredentialProvisionPolicyDescriptor"/>.
    /// </summary>
    public class FileCredentialDescriptor
    {
        /// <summary>
        /// The Windows account descriptor.
        /// </summary>
        public WindowsAccountDescriptor WindowsAccountDescriptor { get; set; }

        /// <summary>
        /// The filesystem rights to apply.
        /// </summary>
        public FileSystemRights FileSystemRights { get; set; }

        /// <summary>
        /// File path.
        /// </summary>
        public string FilePath { get; set; }
        
        /// <summary>
        /// Actions to apply to the Credential.
        /// </summary>
        public CredentialAction Action { get; set; }
        
        /// <summary>
        /// Action is not included in this text.
        /// </summary>
        public override string ToString() =>
            $"Windows account descriptor: '{WindowsAccountDescriptor}'. " +
            $"Filesystem rights: '{FileSystemRights}'. " +
            $"FilePath: '{FilePath}'. ";
    }
}
