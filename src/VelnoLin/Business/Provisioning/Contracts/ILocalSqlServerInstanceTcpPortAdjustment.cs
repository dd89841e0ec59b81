namespace VelnoLin.Business.Provisioning.Contracts
{
  /// <summary>
  /// This interface specifies those characteristics for a descriptors of a
  /// <see cref="Steps.LocalSqlServerInstanceTcpPortAdjustment"/> step.
  /// </summary>
  public interface ILocalSqlServerInstanceTcpPortAdjustment
  {
    /// <summary>
    /// Gets the name of the server hosting Microsoft SQL Server.
    /// </summary>
    string SqlServerName { get; set; }

    /// <summary>
    /// Gets the instance on Microsoft SQL Server to connect to.
    /// </summary>
    string SqlServerInstanceName { get; set; }

    /// <summary>
    /// Gets the required TCP port.
    /// </summary>
    int SqlServerTcpPort { get; set; }

    /// <summary>
    /// Gets the timeout in seconds for the restart of the Microsoft SQL Server instance.
    /// </summary>
    int RestartSqlServerInstanceTimeoutInSeconds { get; set; }
  }
}
