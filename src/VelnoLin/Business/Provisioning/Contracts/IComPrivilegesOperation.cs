using System;

namespace VelnoLin.Business.Provisioning.Contracts
{
  /// <summary>
  /// Interface IComPrivilegesOperation
  /// </summary>
  public interface IComPrivilegesOperation
  {
    /// <summary>
    /// Gets the com application identifier.
    /// </summary>
    /// <value>The com application identifier.</value>
    Guid ComApplicationId { get; }

    /// <summary>
    /// Gets the com application name.
    /// </summary>
    /// <value>The com application name.</value>
    string ComApplicationName { get; }

    /// <summary>
    /// Gets the name of the com application user.
    /// </summary>
    /// <value>The name of the com application user.</value>
    string ComApplicationUser { get; }
  }
}
