/*
 * Adds folder creation to the base file server artefact's preparation. After base.Prepare, it
 * creates the local file server folder with ReliableCreate and then the remote folder with
 * CreateFolder, in that order. Each returned message goes to ThrowOnError.
 */
using System.Diagnostics;

using System.Diagnostics.CodeAnalysis;

using VelnoLin.Infrastructure.Core.IO;

using VelnoLin.Infrastructure.Core.TestEnviroment.Helper;

using VelnoLin.Infrastructure.Core.TestEnviroment.TestArtefacts;



namespace VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.TestArtefacts

{

    [ExcludeFromCodeCoverage]

    [DebuggerNonUserCode]

    internal class FileServerTestArtefact : FileServerTestArtefactBase

    {

        public override void Prepare()

        {

            base.Prepare();



            PrepareLocal();

            PrepareRemote();

        }



        private void PrepareLocal()

        {

            string message;

            FolderHandler.ReliableCreate(new LocalPathName(LocalFileServerModel.GetFullPath(), true), out message);



            message.ThrowOnError();

        }



        private void PrepareRemote()

        {

            string message;

            // The remote folder is created from the model's full path string directly, while the
            // local step wraps its path in a LocalPathName first.
            FolderHandler.CreateFolder(RemoteFileServerModel.GetFullPath(), out message);



            message.ThrowOnError();

        }

    }

}
