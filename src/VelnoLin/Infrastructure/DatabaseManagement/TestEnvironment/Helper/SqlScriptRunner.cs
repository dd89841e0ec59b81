/*
 * Runs a SQL script file against a named database on one SQL Server instance, choosing one of two
 * execution paths from the script's engine setting. The Sqlcmd path passes the script file and its
 * log file to ExecuteSqlScript, together with the instance's full name and the target database.
 * The Ado path reads the file into memory, fills in placeholders and runs the text through
 * ExecuteScript. Both paths connect through the master descriptor given at construction and pass
 * the resulting message to ThrowOnError.
 */
using System;


using System.Diagnostics;

using System.Diagnostics.CodeAnalysis;

using System.Globalization;

using System.IO;

using VelnoLin.Infrastructure.Core.Assertions;

using VelnoLin.Infrastructure.Core.TestEnviroment.Helper;

using VelnoLin.Infrastructure.Core.TestEnviroment.TestArtefactModels;

using VelnoLin.Infrastructure.DatabaseManagement.Contracts;




namespace VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.Helper

{
    [ExcludeFromCodeCoverage]

    [DebuggerNonUserCode]

    public class SqlScriptRunner

    {

        private readonly SqlServerInstance _sqlServerInstance;

        private readonly DatabaseDescriptor _masterDatabaseDescriptor;



        /// <summary>
        /// Both arguments are checked for null here, so the execution methods can use the instance
        /// and the master descriptor without further checks.
        /// </summary>
        internal SqlScriptRunner(SqlServerInstance instance, DatabaseDescriptor masterDatabaseDescriptor)

        {

            Assertion.NotNull(instance, () => instance);

            Assertion.NotNull(masterDatabaseDescriptor, () => masterDatabaseDescriptor);



            _sqlServerInstance = instance;

            _masterDatabaseDescriptor = masterDatabaseDescriptor;

        }



        public void Execute(SqlScriptFile scriptFile, string database)

        {

            Assertion.NotNull(scriptFile, () => scriptFile);

            Assertion.NotNullOrWhiteSpace(database, () => database);



            switch (scriptFile.ScriptEngine)

            {

                case SqlScriptEngine.Sqlcmd:

                    ExecuteSqlcmdScript(scriptFile, database);

                    break;

                case SqlScriptEngine.Ado:

                    ExecuteAdoScript(scriptFile, database);

                    break;

                // Any engine value other than the two handled cases throws before anything runs
                // against the server.
                default:

                    throw new InvalidOperationException($"Unexpected SQL script type: '{scriptFile.ScriptEngine}'.");

            }

        }



        private void ExecuteSqlcmdScript(SqlScriptFile scriptFile, string database)

        {

            string message;

            var databaseManagement = new SqlServerDatabaseManagement();



            databaseManagement.ExecuteSqlScript(

                _masterDatabaseDescriptor,

                scriptFile.ScriptFile,

                scriptFile.LogFile,

                _sqlServerInstance.FullName,

                database,

                out message);



            message.ThrowOnError();

        }



        private void ExecuteAdoScript(SqlScriptFile scriptFile, string database)

        {

            var databaseManagement = new SqlServerDatabaseManagement();



            string message;

            // Replace is case-sensitive and swaps every occurrence. For example, with database
            // "Demo", the line USE [#DATABASE#] becomes USE [Demo]. The port is formatted with the
            // invariant culture, so its text does not depend on the machine's culture settings.
            var script =

                File.ReadAllText(scriptFile.ScriptFile)

                    .Replace("#DATABASE#", database)

                    .Replace("#MACHINENAME#", Environment.MachineName)

                    .Replace("#SQLSERVERINSTANCE#", _sqlServerInstance.Instance)

                    .Replace("#SQLSERVERPORT#", _sqlServerInstance.Port.ToString(CultureInfo.InvariantCulture));



            // The target database reaches this call only through the substituted script text,
            // because the connection uses the master descriptor.
            databaseManagement.ExecuteScript(_masterDatabaseDescriptor, script, out message);

            message.ThrowOnError();

        }

    }

}
