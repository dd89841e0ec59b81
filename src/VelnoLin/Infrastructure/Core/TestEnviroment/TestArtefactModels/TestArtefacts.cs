/*
 * Builds the SQL test artefacts from their settings objects, and each property is read-only from
 * outside. SqlServerInstance copies the server settings and wraps the optional seed credentials in
 * a Credentials object. SqlScriptFile pairs a script path with an engine and works out its log
 * file path from the current module settings. Each constructor asserts its required inputs before
 * it copies anything.
 */
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.IO;
using VelnoLin.Infrastructure.Core.TestEnviroment.Settings;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace VelnoLin.Infrastructure.Core.TestEnviroment.TestArtefactModels
{
    public class SqlServerInstance
    {
        [ExcludeFromCodeCoverage]
        internal SqlServerInstance(SqlServerInstanceSettings sqlServerInstanceSettings)
        {
            Assertion.NotNull(sqlServerInstanceSettings, () => sqlServerInstanceSettings);
            Server = sqlServerInstanceSettings.Server;
            Instance = sqlServerInstanceSettings.Instance;
            Port = sqlServerInstanceSettings.Port;
            IntegratedSecurityIsApplicable = sqlServerInstanceSettings.IntegratedSecurityIsApplicable;
            // A missing seed credential section leaves SeedCredentials null, so callers must check
            // for null before they read Login or Password.
            SeedCredentials = sqlServerInstanceSettings.SeedCredentialSettings==null?null: new Credentials(sqlServerInstanceSettings.SeedCredentialSettings);
        }
        public string Server { get; private set; }
        public string Instance { get; private set; }
        public int Port { get; private set; }
        public bool IntegratedSecurityIsApplicable { get; private set; }
        public Credentials SeedCredentials { get; private set; }

        /// <summary>
        /// The port is appended only when it is positive. For example, Server "db", Instance "inst"
        /// and Port 1433 give db\inst,1433, while Port 0 gives db\inst.
        /// </summary>
        public string FullName => Port > 0 ? $"{Server}\\{Instance},{Port}" : $"{Server}\\{Instance}";
    }

    public class Credentials
    {
        [ExcludeFromCodeCoverage]
        internal Credentials(CredentialSettings credentialSettings)
        {
            Assertion.NotNull(credentialSettings, () => credentialSettings);
            Login = credentialSettings.Login;
            Password = credentialSettings.Password;
        }
        public string Login { get; private set; }
        public string Password { get; private set; }
    }

    public class SqlScriptFile
    {
        public SqlScriptFile(string scriptFile, SqlScriptEngine scriptEngine, string logFilePrefix)
        {
            Assertion.NotNullOrWhiteSpace(scriptFile, () => scriptFile);
            Assertion.NotNullOrWhiteSpace(logFilePrefix, () => logFilePrefix);
            ScriptFile = scriptFile;
            ScriptEngine = scriptEngine;
            // The log name is the prefix plus the script name without its extension. For example,
            // prefix "run" and script "scripts\init.sql" give run_init.log inside LogFolder.
            // TestModuleSettings.Current must be set before construction.
            LogFile = Path.Combine(TestModuleSettings.Current.LogFolder, $"{logFilePrefix}_{Path.GetFileNameWithoutExtension(ScriptFile)}.log");
        }
        public string ScriptFile { get; private set; }
        public string LogFile { get; private set; }
        public SqlScriptEngine ScriptEngine { get; private set; }
    }
}
