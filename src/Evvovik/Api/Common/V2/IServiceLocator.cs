namespace Evvovik.Api.Common.V2
{
  public interface IServiceLocator
  {
    T Resolve<T>();
  }
}
