/*
 * Resolves a service instance for the type given as the type parameter.
 */
namespace Evvovik.Api.Common.V1
{
  public interface IServiceLocator
  {
    T Resolve<T>();
  }
}
