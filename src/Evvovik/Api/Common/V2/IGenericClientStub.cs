namespace Evvovik.Api.Common.V2
{
  /// <summary>
  /// Plug-in entry point. The method order suggests registration, then wiring, then activation.
  /// </summary>
  public interface IGenericClientStub
  {
    void RegisterComponents(IServiceRegistrar serviceRegistrar);
    void WireComponents(IServiceLocator serviceLocator);
    void ActivateComponents(IServiceLocator serviceLocator);
  }
}
