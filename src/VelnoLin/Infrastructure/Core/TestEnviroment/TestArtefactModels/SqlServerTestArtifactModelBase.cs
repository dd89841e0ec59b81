/*
 * Builds fixtures that describe a SQL Server test target: settings looked up by a key of database
 * system, version and location, plus connection strings derived from them. A caller gets an
 * instance through CreateDefault or CreateNamed. Each creates the subclass, stores the looked-up
 * settings in the private field and then calls Initialize, which fills the public properties. The
 * connection-string methods read those properties, so they work only on a fixture built this way.
 * Names of databases and logins are expanded through TestModuleBase.GetFullNameFor unless the
 * caller says they are already full.
 */
#region Using Directives
using System;

using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.TestEnviroment.Settings;
using VelnoLin.Infrastructure.Core.TestEnviroment.TestModules;
#endregion

namespace VelnoLin.Infrastructure.Core.TestEnviroment.TestArtefactModels
{
  public class SqlServerTestArtifactModelBase
  {
    /// <summary>
    /// Set only by the two factory methods, before Initialize runs; Initialize asserts it is not
    /// null.
    /// </summary>
    private SqlServerSettings _sqlServerSettings;

    /// <summary>
    /// Looks up the settings under the default key for the given system, version and location, then
    /// initializes the new fixture with them.
    /// </summary>
    public static T CreateDefault<T>(DatabaseSystem databaseSystem, DatabaseSystemVersion databaseSystemVersion, Location location) where T : SqlServerTestArtifactModelBase, new()
    {
      T databaseFixture = new T();
      
      databaseFixture._sqlServerSettings = SqlServerSettings.Get(DatabaseSettingsKey.CreateDefault(databaseSystem, databaseSystemVersion, location));
      // Must run after the settings field is set, because Initialize reads it to fill every
      // property.
      databaseFixture.Initialize();

      return databaseFixture;
    }

    /// <summary>
    /// Same as CreateDefault, but the settings key also carries the given name, which must not be
    /// null or whitespace.
    /// </summary>
    public static T CreateNamed<T>(string name, DatabaseSystem databaseSystem, DatabaseSystemVersion databaseSystemVersion, Location location) where T : SqlServerTestArtifactModelBase, new()
    {
      Assertion.NotNullOrWhiteSpace(name, () => name);
      
      T databaseFixture = new T();

      databaseFixture._sqlServerSettings = SqlServerSettings.Get(DatabaseSettingsKey.CreateNamed(name, databaseSystem, databaseSystemVersion, location));
      databaseFixture.Initialize();

      return databaseFixture;
    }

    /// <summary>
    /// Subclasses can override this to add setup. The base version must still run, or the
    /// properties stay unset.
    /// </summary>
    protected virtual void Initialize()
    {
      Assertion.NotNull(_sqlServerSettings, () => _sqlServerSettings);
      Assertion.NotNull(_sqlServerSettings.SettingsKey, () => _sqlServerSettings.SettingsKey);
      Assertion.NotNull(_sqlServerSettings.SettingsKey.DatabaseKey, () => _sqlServerSettings.SettingsKey.DatabaseKey);

      Key = _sqlServerSettings.SettingsKey.DatabaseKey;

      Instance = new SqlServerInstance(_sqlServerSettings.InstanceSettings);

      // The default database name is expanded with the version label "Current".
      DefaultDatabaseName = TestModuleBase.GetFullNameFor(_sqlServerSettings.DefaultDatabaseName, "Current");
      // Only the login is expanded to its full name; the password from the settings is used as is.
      DefaultAdmin = new Credentials(new CredentialSettings(TestModuleBase.GetFullNameFor(_sqlServerSettings.DefaultAdminCredentialSettings.Login), _sqlServerSettings.DefaultAdminCredentialSettings.Password));
      DefaultUser = new Credentials(new CredentialSettings(TestModuleBase.GetFullNameFor(_sqlServerSettings.DefaultUserCredentialSettings.Login), _sqlServerSettings.DefaultUserCredentialSettings.Password));
      // Relative paths, so they resolve against the process working directory.
      this.DefaultSchemaDefinitionScript = @"..\..\..\..\..\Installation\Setup\DVDBaseMultiArchBeta3\SIDEXIS3G\PDATA\Provisioning\Database\Upgrade_0_5.9.sql";
      this.DefaultLegacySchemaDefinitionScript = @"..\..\..\..\..\Installation\Setup\DVDBaseMultiArchBeta3\SIDEXIS3G\PDATA\Provisioning\Database\UpgradeLegacy_0_4.0.sql";
    }

    public DatabaseKey Key { get; private set; }

    public SqlServerInstance Instance { get; private set; }
    
    public string DefaultDatabaseName { get; private set; }

    public Credentials DefaultAdmin { get; private set; }

    public Credentials DefaultUser { get; private set; }

    public string DefaultSchemaDefinitionScript { get; private set; }

    public string DefaultLegacySchemaDefinitionScript { get; private set; }

    /// <summary>
    /// Connects to the master catalog as the default admin with SQL authentication.
    /// </summary>
    public string GetDefaultMasterConnectionString()
    {
      return String.Format("Data Source={0};Initial Catalog=Master;Integrated Security=false;User Id={1};Password={2}", Instance.FullName, DefaultAdmin.Login, DefaultAdmin.Password);
    }

    public string GetMasterConnectionStringFor(string login, string password)
    {
      Assertion.NotNullOrWhiteSpace(login, () => login);
      Assertion.NotNullOrWhiteSpace(password, () => password);

      // The login is expanded to its full name; the password is passed through unchanged.
      return string.Format("Data Source={0};Initial Catalog=Master;Integrated Security=false;User Id={1};Password={2}", Instance.FullName, TestModuleBase.GetFullNameFor(login), password);
    }

    public string GetMasterConnectionStringWithIntegratedSecurity()
    {

      return String.Format("Data Source={0};Initial Catalog=Master;Integrated Security=true", Instance.FullName);
    }

    /// <summary>
    /// Returns seed credentials when present and integrated security otherwise. It throws only when
    /// neither is available.
    /// </summary>
    public string GetSeedMasterConnectionString()
    {
      if (!Instance.IntegratedSecurityIsApplicable && Instance.SeedCredentials == null)
      {
        throw new InvalidOperationException("Seed credentials are missing and integrated security is not applicable.");
      }

      // Seed credentials take precedence even when integrated security is applicable.
      if (Instance.SeedCredentials != null)
      {
        return string.Format("Data Source={0};Initial Catalog=Master;Integrated Security=false;User Id={1};Password={2}", Instance.FullName, Instance.SeedCredentials.Login, Instance.SeedCredentials.Password);
      }
      else
      {
        return GetMasterConnectionStringWithIntegratedSecurity();
      }
    }

    public string GetDefaultConnectionString()
    {
      return string.Format("Data Source={0};Initial Catalog={1};Integrated Security=false;User Id={2};Password={3}", Instance.FullName, DefaultDatabaseName, DefaultUser.Login, DefaultUser.Password);
    }

    /// <summary>
    /// The login is expanded. A null password falls back to the default user's password.
    /// </summary>
    public string GetDefaultConnectionStringForLogin(string login, string password = null)
    {
      Assertion.NotNullOrWhiteSpace(login, () => login);

      return string.Format("Data Source={0};Initial Catalog={1};Integrated Security=false;User Id={2};Password={3}", Instance.FullName, DefaultDatabaseName, TestModuleBase.GetFullNameFor(login), password ?? DefaultUser.Password);
    }

    public string GetDefaultConnectionStringForDatabase(bool isFullName, string database, string version = null)
    {
      Assertion.NotNullOrWhiteSpace(database, () => database);

      // Catalog choice: with isFullName true the name is used as given. Otherwise, a null or empty
      // version gives GetFullNameFor(database) and any other version gives
      // GetFullNameFor(database, version).
      return String.Format("Data Source={0};Initial Catalog={1};Integrated Security=false;User Id={2};Password={3}", Instance.FullName, isFullName ? database : string.IsNullOrEmpty(version) ? TestModuleBase.GetFullNameFor(database) : TestModuleBase.GetFullNameFor(database, version), DefaultUser.Login, DefaultUser.Password);
    }

    public string GetDefaultAdminConnectionStringForDatabase(bool isFullName, string database, string version = null)
    {
      Assertion.NotNullOrWhiteSpace(database, () => database);

      // Same catalog rules as the method above, but connects as the default admin.
      return String.Format("Data Source={0};Initial Catalog={1};Integrated Security=false;User Id={2};Password={3}", Instance.FullName, isFullName ? database : string.IsNullOrEmpty(version) ? TestModuleBase.GetFullNameFor(database) : TestModuleBase.GetFullNameFor(database, version), DefaultAdmin.Login, DefaultAdmin.Password);
    }

    /// <summary>
    /// The database and login names are expanded independently, each according to its own flag. All
    /// three text arguments must not be null or whitespace.
    /// </summary>
    public string GetConnectionStringFor(bool isDatabaseFullName, string database, string version, bool isLoginFullName, string login, string password)
    {
      Assertion.NotNullOrWhiteSpace(database, () => database);
      Assertion.NotNullOrWhiteSpace(login, () => login);
      Assertion.NotNullOrWhiteSpace(password, () => password);

      return String.Format("Data Source={0};Initial Catalog={1};Integrated Security=false;User Id={2};Password={3}", Instance.FullName, isDatabaseFullName ? database : string.IsNullOrEmpty(version) ? TestModuleBase.GetFullNameFor(database) : TestModuleBase.GetFullNameFor(database, version), isLoginFullName ? login : TestModuleBase.GetFullNameFor(login), password);
    }
  }
}
