/*
 * Wraps SqlServerDatabaseManagement calls that set up logins and databases on the one SQL Server
 * instance described by a test artefact model. Each public method checks its string arguments,
 * makes one or more management calls through the model's master or seed master descriptor, and
 * passes every returned message to ThrowOnError. PrepareDatabase is the main sequence. It deletes
 * the named database, creates it again, adds a user for the model's default login, then runs the
 * optional schema and content scripts. Those scripts run through a SqlScriptRunner built from the
 * same model.
 */
using System.Diagnostics;

using System.Diagnostics.CodeAnalysis;

using VelnoLin.Infrastructure.Core.Assertions;

using VelnoLin.Infrastructure.Core.TestEnviroment.Helper;

using VelnoLin.Infrastructure.Core.TestEnviroment.TestArtefactModels;

using VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.TestArtefactModels;



namespace VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.Helper

{

    [ExcludeFromCodeCoverage]

    [DebuggerNonUserCode]

    public class SqlServerHandler

    {

        private readonly SqlServerTestArtefactModel _sqlServerTestArtefactModel;

        private readonly SqlScriptRunner _sqlScriptRunner;

        private readonly SqlServerDatabaseManagement _databaseManagement = new SqlServerDatabaseManagement();



        public SqlServerHandler(SqlServerTestArtefactModel sqlServerTestArtefactModel)

        {

            Assertion.NotNull(sqlServerTestArtefactModel, () => sqlServerTestArtefactModel);



            _sqlServerTestArtefactModel = sqlServerTestArtefactModel;



            // The runner shares this model's instance and master descriptor, so scripts run on the
            // same server that the database calls in this class target.
            _sqlScriptRunner = new SqlScriptRunner(_sqlServerTestArtefactModel.Instance, _sqlServerTestArtefactModel.MasterDatabaseDescriptor);

        }



        /// <summary>
        /// This overload takes the login and password from the model's DefaultUser and forwards
        /// them to the explicit overload below.
        /// </summary>
        public void PrepareStandardLogin(bool useSeed = false)

        {

            PrepareStandardLogin(_sqlServerTestArtefactModel.DefaultUser.Login, _sqlServerTestArtefactModel.DefaultUser.Password, useSeed);

        }



        public void PrepareStandardLogin(string login, string password, bool useSeed = false)

        {

            Assertion.NotNullOrWhiteSpace(login, () => login);

            Assertion.NotNullOrWhiteSpace(password, () => password);



            string message;

            // When useSeed is true, the call goes through the seed master descriptor; when it is
            // false, it goes through the master descriptor.
            _databaseManagement.CreateStandardLogin(

                useSeed ? _sqlServerTestArtefactModel.SeedMasterDatabaseDescriptor : _sqlServerTestArtefactModel.MasterDatabaseDescriptor,

                login,

                password,

                out message);



            message.ThrowOnError();

        }



        public void PrepareAdminLogin(bool useSeed = false)

        {

            // This overload takes the credentials from the model's DefaultAdmin and forwards them,
            // with useSeed unchanged, to the explicit overload below.
            PrepareAdminLogin(_sqlServerTestArtefactModel.DefaultAdmin.Login, _sqlServerTestArtefactModel.DefaultAdmin.Password, useSeed);

        }



        public void PrepareAdminLogin(string login, string password, bool useSeed = false)

        {

            Assertion.NotNullOrWhiteSpace(login, () => login);

            Assertion.NotNullOrWhiteSpace(password, () => password);



            string message;

            _databaseManagement.CreateAdminLogin(

                useSeed ? _sqlServerTestArtefactModel.SeedMasterDatabaseDescriptor : _sqlServerTestArtefactModel.MasterDatabaseDescriptor,

                login,

                password,

                out message);



            message.ThrowOnError();

        }



        public void DeleteLogin(string login)

        {

            Assertion.NotNullOrWhiteSpace(login, () => login);



            string message;

            var databaseManagement = new SqlServerDatabaseManagement();

            databaseManagement.DeleteLogin(_sqlServerTestArtefactModel.MasterDatabaseDescriptor, login, out message);



            message.ThrowOnError();

        }



        public void DeleteDatabase(string databaseName)

        {

            Assertion.NotNullOrWhiteSpace(databaseName, () => databaseName);



            string message;

            // The drop always goes through the master descriptor, whatever descriptor the database
            // was created through.
            _databaseManagement.DeleteDatabase(_sqlServerTestArtefactModel.MasterDatabaseDescriptor, databaseName, out message);



            message.ThrowOnError();

        }



        public void PrepareDatabase(string databaseName, SqlScriptFile schemaDefinitionScript = null, SqlScriptFile contentDefinitionScript = null)

        {

            Assertion.NotNullOrWhiteSpace(databaseName, () => databaseName);



            string message;

            // The database of this name is deleted first, so every call starts from a freshly
            // created database instead of one left over from an earlier run.
            _databaseManagement.DeleteDatabase(_sqlServerTestArtefactModel.MasterDatabaseDescriptor, databaseName, out message);

            message.ThrowOnError();



            // Creation goes through the seed master descriptor, while the delete and the user
            // creation go through the master descriptor.
            _databaseManagement.CreateDatabase(_sqlServerTestArtefactModel.SeedMasterDatabaseDescriptor, databaseName, errorMessage: out message);

            message.ThrowOnError();



            // This adds a user for the default login, so that login must already exist.
            // SqlServerTestArtefact.Prepare creates the logins before it calls this method.
            _databaseManagement.CreateDatabaseUser(_sqlServerTestArtefactModel.MasterDatabaseDescriptor, databaseName, _sqlServerTestArtefactModel.DefaultUser.Login, errorMessage: out message);

            message.ThrowOnError();



            // The schema script runs before the content script, so content inserts can rely on the
            // tables that the schema creates. When both are null, the database is left empty apart
            // from the user.
            if (schemaDefinitionScript != null)

            {

                _sqlScriptRunner.Execute(schemaDefinitionScript, databaseName);

            }



            if (contentDefinitionScript != null)

            {

                _sqlScriptRunner.Execute(contentDefinitionScript, databaseName);

            }

        }

    }

}
