/*
 * Builds a test model of one SQL Server setup from stored settings and turns it into connection
 * strings. The two static factories look up settings by a default or a named key, store them in a
 * private field, then call Initialize. Initialize copies the key, the instance, the default
 * database name, the admin and user credentials and the script paths into read-only properties.
 * Every connection-string method reads those properties, so none of them works before Initialize
 * has run. Short database and login names go through GetFullNameFor unless the caller marks them
 * as already full.
 */
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.TestEnviroment.Settings;

namespace VelnoLin.Infrastructure.Core.TestEnviroment.TestArtefactModels
{
  public class SqlServerTestArtefactModelBase
  {
    /// <summary>
    /// Set only by the factories, just before Initialize, which asserts that it is not null.
    /// </summary>
    private SqlServerSettings _sqlServerSettings;

    /// <summary>
    /// The new() constraint lets the factory build any derived type, set this private field
    /// (reachable because the method lives in the base class) and then call Initialize, which a
    /// subclass may override.
    /// </summary>
    public static T CreateDefault<T>(DatabaseSystem databaseSystem, DatabaseSystemVersion databaseSystemVersion, Location location) where T : SqlServerTestArtefactModelBase, new()
    {
      T result = new T();

      result._sqlServerSettings = SqlServerSettings.Get(DatabaseSettingsKey.CreateDefault(databaseSystem, databaseSystemVersion, location));

      result.Initialize();

      return result;
    }

    /// <summary>
    /// Works like CreateDefault but keys the settings by name; a blank name fails the assertion
    /// before any object is built.
    /// </summary>
    public static T CreateNamed<T>(string name, DatabaseSystem databaseSystem, DatabaseSystemVersion databaseSystemVersion, Location location) where T : SqlServerTestArtefactModelBase, new()
    {
      Assertion.NotNullOrWhiteSpace(name, () => name);

      T result = new T();

      result._sqlServerSettings = SqlServerSettings.Get(DatabaseSettingsKey.CreateNamed(name, databaseSystem, databaseSystemVersion, location));

      result.Initialize();

      return result;
    }

    /// <summary>
    /// The three assertions stop with an assertion failure, not a null reference, when the
    /// settings, their key or the database key are missing.
    /// </summary>
    protected virtual void Initialize()
    {
      Assertion.NotNull(_sqlServerSettings, () => _sqlServerSettings);
      Assertion.NotNull(_sqlServerSettings.SettingsKey, () => _sqlServerSettings.SettingsKey);
      Assertion.NotNull(_sqlServerSettings.SettingsKey.DatabaseKey, () => _sqlServerSettings.SettingsKey.DatabaseKey);

      Key = _sqlServerSettings.SettingsKey.DatabaseKey;

      Instance = new SqlServerInstance(_sqlServerSettings.InstanceSettings);

      // The database name is expanded with "Current" as its version argument, while the logins
      // below are expanded without one.
      DefaultDatabaseName = TestModules.TestModuleBase.GetFullNameFor(_sqlServerSettings.DefaultDatabaseName, "Current");
      // Only the login is expanded; the password is kept as stored.
      DefaultAdmin = new Credentials(new CredentialSettings(TestModules.TestModuleBase.GetFullNameFor( _sqlServerSettings.DefaultAdminCredentialSettings.Login), _sqlServerSettings.DefaultAdminCredentialSettings.Password));
      DefaultUser = new Credentials(new CredentialSettings(TestModules.TestModuleBase.GetFullNameFor(_sqlServerSettings.DefaultUserCredentialSettings.Login), _sqlServerSettings.DefaultUserCredentialSettings.Password));
      // Stored as relative path text only; nothing here checks that the file exists.
      DefaultSchemaDefinitionScript = @"..\..\..\..\..\Installation\Setup\DVDBaseMultiArchBeta3\SIDEXIS3G\PDATA\Provisioning\Database\Upgrade_0_5.8.sql";
      DefaultLegacySchemaDefinitionScript = @"..\..\..\..\..\Installation\Setup\DVDBaseMultiArchBeta3\SIDEXIS3G\PDATA\Provisioning\Database\UpgradeLegacy_0_4.0.sql";
    }

    public DatabaseKey Key { get; private set; }
    public SqlServerInstance Instance { get; private set; }
    public string DefaultDatabaseName { get; private set; }
    public Credentials DefaultAdmin { get; private set; }
    public Credentials DefaultUser { get; private set; }
    public string DefaultSchemaDefinitionScript { get; private set; }
    public string DefaultLegacySchemaDefinitionScript { get; private set; }

    public string GetDefaultMasterConnectionString()
    {
      // Logs in to Master with SQL authentication as the default admin, whose login was already
      // expanded in Initialize.
      return string.Format("Data Source={0};Initial Catalog=Master;Integrated Security=false;User Id={1};Password={2}", Instance.FullName, DefaultAdmin.Login, DefaultAdmin.Password);
    }

    public string GetMasterConnectionStringFor(string login, string password)
    {
      Assertion.NotNullOrWhiteSpace(login, () => login);
      Assertion.NotNullOrWhiteSpace(password, () => password);

      // Here the caller's login is expanded, while the password is passed as given.
      return string.Format("Data Source={0};Initial Catalog=Master;Integrated Security=false;User Id={1};Password={2}", Instance.FullName, TestModules.TestModuleBase.GetFullNameFor(login), password);
    }

    public string GetMasterConnectionStringWithIntegratedSecurity()
    {
      return string.Format("Data Source={0};Initial Catalog=Master;Integrated Security=true", Instance.FullName);
    }

    /// <summary>
    /// Uses the seed credentials when present; without them it falls back to integrated security,
    /// or throws when that is not applicable.
    /// </summary>
    public string GetSeedMasterConnectionString()
    {
      if (Instance.SeedCredentials == null)
      {
        if(!Instance.IntegratedSecurityIsApplicable)
        {
          throw new System.InvalidOperationException("Seed credentials are missing and integrated security is not applicable.");
        }

        return GetMasterConnectionStringWithIntegratedSecurity();
      }

      return string.Format("Data Source={0};Initial Catalog=Master;Integrated Security=false;User Id={1};Password={2}", Instance.FullName, Instance.SeedCredentials.Login, Instance.SeedCredentials.Password);
    }

    public string GetDefaultConnectionString()
    {
      return string.Format("Data Source={0};Initial Catalog={1};Integrated Security=false;User Id={2};Password={3}", Instance.FullName, DefaultDatabaseName, DefaultUser.Login, DefaultUser.Password);
    }

    /// <summary>
    /// Only a null password falls back to the default user's password; an empty string is used as
    /// it is.
    /// </summary>
    public string GetDefaultConnectionStringForLogin(string login, string password = null)
    {
      Assertion.NotNullOrWhiteSpace(login, () => login);

      return string.Format("Data Source={0};Initial Catalog={1};Integrated Security=false;User Id={2};Password={3}", Instance.FullName, DefaultDatabaseName, TestModules.TestModuleBase.GetFullNameFor(login), password != null ? password : DefaultUser.Password);
    }

    /// <summary>
    /// Catalog rule: when isFullName is true, database is used unchanged; otherwise a null or empty
    /// version gives GetFullNameFor(database), and any other version gives GetFullNameFor(database,
    /// version).
    /// </summary>
    public string GetDefaultConnectionStringForDatabase(bool isFullName, string database, string version = null)
    {
      Assertion.NotNullOrWhiteSpace(database, () => database);

      return string.Format("Data Source={0};Initial Catalog={1};Integrated Security=false;User Id={2};Password={3}", Instance.FullName, isFullName ? database : string.IsNullOrEmpty(version) ? TestModules.TestModuleBase.GetFullNameFor(database) : TestModules.TestModuleBase.GetFullNameFor(database, version), DefaultUser.Login, DefaultUser.Password);
    }

    /// <summary>
    /// Same catalog rule as the user variant, but connects with the default admin credentials.
    /// </summary>
    public string GetDefaultAdminConnectionStringForDatabase(bool isFullName, string database, string version = null)
    {
      Assertion.NotNullOrWhiteSpace(database, () => database);

      return string.Format("Data Source={0};Initial Catalog={1};Integrated Security=false;User Id={2};Password={3}", Instance.FullName, isFullName ? database : string.IsNullOrEmpty(version) ? TestModules.TestModuleBase.GetFullNameFor(database) : TestModules.TestModuleBase.GetFullNameFor(database, version), DefaultAdmin.Login, DefaultAdmin.Password);
    }

    /// <summary>
    /// The database and the login are each expanded independently, and unlike the per-login variant
    /// the password must be non-blank.
    /// </summary>
    public string GetConnectionStringFor(bool isDatabaseFullName, string database, string version, bool isLoginFullName, string login, string password)
    {
      Assertion.NotNullOrWhiteSpace(database, () => database);
      Assertion.NotNullOrWhiteSpace(login, () => login);
      Assertion.NotNullOrWhiteSpace(password, () => password);

      return string.Format("Data Source={0};Initial Catalog={1};Integrated Security=false;User Id={2};Password={3}", Instance.FullName, isDatabaseFullName ? database : string.IsNullOrEmpty(version) ? TestModules.TestModuleBase.GetFullNameFor(database) : TestModules.TestModuleBase.GetFullNameFor(database, version), isLoginFullName ? login : TestModules.TestModuleBase.GetFullNameFor(login), password);
    }
  }
}
