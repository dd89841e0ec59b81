using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Business.Provisioning.RabbitMq
{
  /// <summary>
  /// Provides methods for working with RabbitMq as REST API.
  /// </summary>
  public interface IRabbitMqManagementClient : IDisposable
  {
    /// <summary>
    /// Async method to get a user.
    /// </summary>
    Task<User> GetUserAsync(string userName, CancellationToken cancellationToken = new CancellationToken());

    /// <summary>
    /// Async method to get all users.
    /// </summary>
    Task<System.Collections.Generic.IReadOnlyList<User>> GetUsersAsync(CancellationToken cancellationToken = new CancellationToken());

    /// <summary>
    /// Async method to create vhost.
    /// </summary>
    Task<Vhost> CreateVhostAsync(string vhostName, CancellationToken cancellationToken = new CancellationToken());

    /// <summary>
    /// Async method to get vhost.
    /// </summary>
    Task<Vhost> GetVhostAsync(string vhostName, CancellationToken cancellationToken = new CancellationToken());

    /// <summary>
    /// Async method to get all vhosts.
    /// </summary>
    Task<System.Collections.Generic.IReadOnlyList<Vhost>> GetVhostsAsync(CancellationToken cancellationToken = new CancellationToken());

    /// <summary>
    /// Async method to create user.
    /// </summary>
    Task<User> CreateUserAsync(UserInfo userInfo, CancellationToken cancellationToken = new CancellationToken());

    /// <summary>
    /// Async method to create permission.
    /// </summary>
    Task CreatePermissionAsync(PermissionInfo permissionInfo, CancellationToken cancellationToken = new CancellationToken());

    /// <summary>
    /// Async method to test whether a connection to the vhost can be established.
    /// </summary>
    Task<bool> IsAliveAsync(Vhost vhost, CancellationToken cancellationToken = new CancellationToken());

    /// <summary>
    /// Async method to delete a vhost.
    /// </summary>
    Task DeleteVhostAsync(string virtualHostName, CancellationToken cancellationToken = new CancellationToken());

    /// <summary>
    /// Async method to delete a user.
    /// </summary>
    Task DeleteUserAsync(string userName, CancellationToken cancellationToken = new CancellationToken());
  }
}
