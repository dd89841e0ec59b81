/*
 * Names a file as a folder plus a file name, for the source or target end of a transfer, with a
 * check, a log text and the combined path.
 */
using VelnoLin.Infrastructure.Core.Assertions;
using System;
using System.IO;
using System.Linq.Expressions;

namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    public static class TransferLocationDescriptorExtensions
    {
        public static void Assert(this TransferLocationDescriptor transferLocationDescriptor)
        {
            Assertion.NotNull(transferLocationDescriptor, () => transferLocationDescriptor);
            Assertion.NotNullOrWhiteSpace(transferLocationDescriptor.Folder, () => transferLocationDescriptor.Folder);
            Assertion.NotNullOrWhiteSpace(transferLocationDescriptor.FileName, () => transferLocationDescriptor.FileName);
        }

        public static string ToLogMessage(this TransferLocationDescriptor transferLocationDescriptor)
        {
            return transferLocationDescriptor != null
                ? $"Backup location descriptor: Folder:'{transferLocationDescriptor.Folder}' and Filename:'{transferLocationDescriptor.FileName}' ."
                : "Backup location descriptor: null.";
        }
    }

    public class TransferLocationDescriptor
    {
        /// <summary>
        /// Starts with empty strings rather than null, so FullPathAndFileName works on a new
        /// instance while Assert still rejects it.
        /// </summary>
        public TransferLocationDescriptor()
        {
             Folder = string.Empty;
             FileName = string.Empty;
        }
        /// <summary>
        /// Copies both strings into a new, independent descriptor; later changes to either object
        /// do not affect the other.
        /// </summary>
        public TransferLocationDescriptor(TransferLocationDescriptor other)
        {
            if (other == null)
            {
                throw new ArgumentException(nameof(other));
            }
            if(this == other)
            {
                return;
            }
            Folder = other.Folder;
            FileName = other.FileName;
        }

        public string Folder { get; set; }

        public string FileName { get; set; }

        /// <summary>
        /// Joined with Path.Combine: folder "C:\Backups" and file "db.bak" give
        /// "C:\Backups\db.bak"; a rooted FileName replaces the folder entirely.
        /// </summary>
        public string FullPathAndFileName => Path.Combine(Folder, FileName);
    }
}
