/*
 * Prepares the folders for a backup control set's source and target locations and copies the
 * source file to the target when the two paths differ. The constructor creates two empty
 * descriptors, and Initialize then fills them with prepared folders and the designated file names,
 * so the copy only ever sees prepared paths. Whether an existing target may be replaced depends on
 * the control set's OverwriteTargetFile flag.
 */
using System;
using System.IO;
using VelnoLin.Infrastructure.Core.IO;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    internal class BackupMediaHandler
    {
        private readonly BackupControlSet BackupControlSet;
        private TransferLocationDescriptor sourceLocation;
        private TransferLocationDescriptor targetLocation;

        public BackupMediaHandler(BackupControlSet backupControlSet)
        {
            BackupControlSet = backupControlSet;
            SourceLocation = new TransferLocationDescriptor();
            // Both descriptors must exist before Initialize, because it writes into these objects
            // and does not replace them.
            TargetLocation = new TransferLocationDescriptor();
            Initialize();
        }

        public void Initialize()
        {
            // Each pair couples a location from the control set with the descriptor this handler
            // exposes, source first and target second.
            var pathTuplesByDescriptor = new[] { (BackupControlSet.SourceLocation, SourceLocation), (BackupControlSet.TargetLocation, TargetLocation) };
            for (var i = 0; i < pathTuplesByDescriptor.Length; i++)
            {
                var (designated, prepared) = pathTuplesByDescriptor[i];
                var fileName = designated.FileName;
                var preparedFolder = FolderHandler.PrepareDesignatedFolder(designated.Folder, out var errorMessage);
                if (string.IsNullOrEmpty(errorMessage))
                {
                    prepared.Folder = preparedFolder;
                    prepared.FileName = fileName;
                    continue;
                }

                // The first folder that fails stops the loop, so if the target fails the source
                // descriptor is already filled.
                throw new InvalidOperationException($"Unable to prepare designated folder {designated.Folder}. {errorMessage}");
            }
        }

        public void CopyFromSourceFolderToTargetFolderIfNecessary()
        {
            // The paths are compared ignoring case, so "C:\B\x.bak" and "c:\b\X.BAK" count as one
            // file and nothing is copied.
            if (SourceLocation.FullPathAndFileName.Equals(TargetLocation.FullPathAndFileName, StringComparison.InvariantCultureIgnoreCase))
                return;

            if (File.Exists(TargetLocation.FullPathAndFileName))
            {
                if (!BackupControlSet.OverwriteTargetFile)
                    throw new InvalidOperationException($"Target file {TargetLocation.FullPathAndFileName} already exists.");
            }

            // Overwrite is always true here because the check above has already rejected an
            // existing target that may not be replaced.
            File.Copy(SourceLocation.FullPathAndFileName, TargetLocation.FullPathAndFileName, overwrite: true);
        }

        /// <summary>
        /// Initialize fills whatever object this property holds at the time of the call.
        /// </summary>
        public TransferLocationDescriptor SourceLocation
        {
            get => sourceLocation;
            set
            {
                sourceLocation = value;
            }
        }

        public TransferLocationDescriptor TargetLocation
        {
            get => targetLocation;
            set
            {
                targetLocation = value;
            }
        }
    }
}
