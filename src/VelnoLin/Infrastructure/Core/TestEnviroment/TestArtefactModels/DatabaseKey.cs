namespace VelnoLin.Infrastructure.Core.TestEnviroment.TestArtefactModels
{
  using VelnoLin.Infrastructure.Core.Assertions;

  /// <summary>
  /// provides the list of possible database key parameters
  /// keys are used not to create a relation to the database, but to have individual header information filled. E.g. for startime of table.
  /// </summary>
  public class DatabaseKey
  {
    private bool isDefault;
    private string name;
    private DatabaseSystem databaseSystem;
    private DatabaseSystemVersion databaseSystemVersion;
    private Location location;

    /// <summary>
    /// Builds a key whose values are all fixed here, since every setter is private and nothing else
    /// in the class assigns the fields.
    /// </summary>
    public DatabaseKey(bool isDefault,
                       string name,
                       DatabaseSystem databaseSystem,
                       DatabaseSystemVersion databaseSystemVersion,
                       Location location)
    {
      // Name is the only argument checked here; the other values are stored as passed.
      Assertion.NotNullOrWhiteSpace(name, () => name);

      // Values go through the private setters, so a key cannot change after it is built.
      this.IsDefault = isDefault;
      this.Name = name;
      this.DatabaseSystem = databaseSystem;
      this.DatabaseSystemVersion = databaseSystemVersion;
      this.Location = location;
    }

    /// <summary>
    /// Gets a value indicating whether this instance is default.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is default; otherwise, <c>false</c>.
    /// </value>
    public bool IsDefault
    {
      get
      {
        return this.isDefault;
      }

      private set
      {
        this.isDefault = value;
      }
    }

    /// <summary>
    /// Gets the name.
    /// </summary>
    /// <value>
    /// The name.
    /// </value>
    public string Name
    {
      get
      {
        return this.name;
      }

      private set
      {
        this.name = value;
      }
    }

    /// <summary>
    /// Gets the database system.
    /// </summary>
    /// <value>
    /// The database system.
    /// </value>
    public DatabaseSystem DatabaseSystem
    {
      get
      {
        return this.databaseSystem;
      }

      private set
      {
        this.databaseSystem = value;
      }
    }

    /// <summary>
    /// Gets the database system version.
    /// </summary>
    /// <value>
    /// The database system version.
    /// </value>
    public DatabaseSystemVersion DatabaseSystemVersion
    {
      get
      {
        return this.databaseSystemVersion;
      }

      private set
      {
        this.databaseSystemVersion = value;
      }
    }

    /// <summary>
    /// Gets the location.
    /// </summary>
    /// <value>
    /// The location.
    /// </value>
    public Location Location
    {
      get
      {
        return this.location;
      }

      private set
      {
        this.location = value;
      }
    }
  }
}
