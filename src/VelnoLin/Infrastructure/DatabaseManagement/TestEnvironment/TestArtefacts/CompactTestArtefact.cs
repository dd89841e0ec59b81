/*
 * Sets up a SQL Server Compact test database and copies it out afterwards. Prepare runs only a
 * content script, with no schema script, against the model's default database file. Cleanup copies
 * that file from the application base directory into a TestData folder of a tests project. The
 * copy's name gets the prefix Out_, and it overwrites any earlier copy.
 */
using System;

using System.Diagnostics;

using System.Diagnostics.CodeAnalysis;

using System.IO;

using VelnoLin.Infrastructure.Core.TestEnviroment.TestArtefacts;

using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

using VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.Helper;

using VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.TestArtefactModels;



namespace VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.TestArtefacts

{

    [ExcludeFromCodeCoverage]

    [DebuggerNonUserCode]

    internal class CompactTestArtefact : TestArtefactBase

    {

        private readonly CompactHandler _compactHandler;



        public CompactTestArtefactModel CompactTestArtefactModel { get; private set; }



        public CompactTestArtefact()

        {

            CompactTestArtefactModel = new CompactTestArtefactModel();



            _compactHandler = new CompactHandler();

        }



        public override void Prepare()

        {

            // The script name is a relative path, so File.ReadAllText in the handler resolves it
            // against the process's current directory.
            _compactHandler.PrepareDatabase(CompactTestArtefactModel.DefaultDatabaseName, null, "CompactPopulateTableProvisioningJobCurrent.sql");

        }



        public override void Cleanup()

        {

            // SAVE THE GENERATED DATABASE IN THE TESTDATA FOLDER

            File.Copy(

                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, CompactTestArtefactModel.DefaultDatabaseName),

                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $@"..\..\..\VelnoLin.Infrastructure.DatabaseManagement.Tests\TestData\Out_{CompactTestArtefactModel.DefaultDatabaseName}"),

                true);

        }

    }

}
