namespace VelnoLin.Business.Provisioning.Contracts
{
  /// <summary>
  /// This interface specifies those characteristics for a descriptors of a
  /// <see cref="Steps.VerifyDatabaseConnectivity"/> step.
  /// </summary>
  public interface IVerifyDatabaseConnectivity
  {
    /// <summary>
    /// Gets the instance on Microsoft SQL Server to connect to.
    /// </summary>
    string InstanceFullName { get; }

    /// <summary>
    /// Gets the name of the Sidexis 4 database.
    /// </summary>
    string DatabaseName { get; }

    /// <summary>
    /// Gets a description for the database.
    /// </summary>
    string DatabaseDescription { get; }

    /// <summary>
    /// Gets the login of a user with administration privileges.
    /// </summary>
    string AdminLogin { get; }

    /// <summary>
    /// Gets the password for the admin user.
    /// </summary>
    string AdminPassword { get; }
  }
}
