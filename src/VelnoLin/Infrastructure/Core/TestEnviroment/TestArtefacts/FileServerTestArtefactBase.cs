/*
 * Sets up a local and a remote file server as test artefacts before tests run. The constructor
 * builds a default model for each location, and Prepare handles the local side first, then the
 * remote side. The local side gets its root folder created and, if missing, a share on that
 * folder. The remote share is only checked and never created. Every reported error becomes an
 * InvalidOperationException through TestHelper.ThrowOnError, so the first failure stops
 * preparation, and Cleanup leaves folders and shares in place.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using VelnoLin.Infrastructure.Core.IO;
using VelnoLin.Infrastructure.Core.TestEnviroment.TestArtefactModels;
using VelnoLin.Infrastructure.Core.TestEnviroment.Helper;
using Location = VelnoLin.Infrastructure.Core.TestEnviroment.TestArtefactModels.Location;

namespace VelnoLin.Infrastructure.Core.TestEnviroment.TestArtefacts
{
    public class FileServerTestArtefactBase : TestArtefactBase
    {
        //
        // Public members
        //
        public FileServerTestArtefactModel LocalFileServerModel { get; private set; }
        public FileServerTestArtefactModel RemoteFileServerModel { get; private set; }

        //
        // Constructors
        //

        /// <summary>
        /// The default constructor. 
        /// </summary>
        public FileServerTestArtefactBase()
        {
            // Each instance gets its own pair of default models, which Prepare then reads.
            LocalFileServerModel = FileServerTestArtefactModel.CreateDefault<FileServerTestArtefactModel>(Location.Local);
            RemoteFileServerModel = FileServerTestArtefactModel.CreateDefault<FileServerTestArtefactModel>(Location.Remote);
        }

        //
        // Member functions
        //

        /// <summary>
        /// Prepare test artefact base
        /// </summary>
        public override void Prepare()
        {
            // Local goes first, so a local failure throws before the remote share is ever checked.
            PrepareLocal();
            PrepareRemote();
        }

        /// <summary>
        /// Clean after usage
        /// </summary>
        public override void Cleanup()
        { 
            //
            // Empty
            //
        }

        //
        // Private members
        //

        /// <summary>
        /// Prepare local
        /// </summary>
        private void PrepareLocal()
        {
            //
            // Try to create the local root
            //
            string error;
            FolderHandler.ReliableCreate(LocalFileServerModel.RootFolder, out error);
            // An error from ReliableCreate stops here, before any share lookup on a root folder
            // that may not exist.
            TestHelper.ThrowOnError(error);
            
            //
            // Evaluate if root share folder exists. If not create it
            //
            bool exists = ShareHandler.Exists(LocalFileServerModel.Share, out error);
            // The error is checked before exists is used, so a failed lookup throws instead of
            // being treated as a missing share.
            TestHelper.ThrowOnError(error);

            if (!exists)
            {
                ShareHandler.CreateShare(LocalFileServerModel.Share.HostName,
                                         LocalFileServerModel.RootFolder.ToString(), 
                                         LocalFileServerModel.Share.ShareName,
                                         "Unittest share",
                                         new[] {new ShareCredentialDescriptor()
                                                    {
                                                        // WorldSid is the Everyone group, so the share
                                                        // grants full control to all users.
                                                        WindowsAccountDescriptor = new WindowsAccountDescriptor(WellKnownSidType.WorldSid),
                                                        FileSystemRights = FileSystemRights.FullControl
                                                    }}, out exists, out error);
                TestHelper.ThrowOnError(error);
            }
        }

        /// <summary>
        /// Prepare remote 
        /// </summary>
        private void PrepareRemote()
        {
            string error;

            bool exists = ShareHandler.Exists(RemoteFileServerModel.Share, out error);
            TestHelper.ThrowOnError(error);

            if (!exists)
            {
                // ThrowOnError throws on any non-empty text, so this line always raises an
                // InvalidOperationException naming the missing share.
                TestHelper.ThrowOnError(String.Format("Remote root share '{0}' does not exists.", RemoteFileServerModel.Share));
            }
        }
    }
}
