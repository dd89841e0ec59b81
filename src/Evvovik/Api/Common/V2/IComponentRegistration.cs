namespace Evvovik.Api.Common.V2
{
  /// <summary>
  /// Fluent registration: each call returns a registration so lifecycle and supertype calls can be
  /// chained.
  /// </summary>
  public interface IComponentRegistration
  {
    /// <summary>
    /// Register type for singleton lifecycle.
    /// </summary>
    /// <returns>Singleton-registered container instance.</returns>
    IComponentRegistration Singleton();

    /// <summary>
    /// Register type for per-request lifecycle.
    /// </summary>
    /// <returns>Per-request-registered container instance.</returns>
    IComponentRegistration PerRequest();

    /// <summary>
    /// Provides registration of <see cref="IComponentRegistration"/>s of certain supertypes, such as base classes or interfaces.
    /// </summary>
    /// <typeparam name="T">Supertype of component.</typeparam>
    IComponentRegistration As<T>();
  }
}
