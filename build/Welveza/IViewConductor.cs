namespace WELVEZA
{
  /// <summary>
  /// Lets callers show a view by model type or by instance, lock the screen, and register the
  /// window handle.
  /// </summary>
  public interface IViewConductor
  {
    void ShowViewForModelType<TViewModel>();

    void ShowViewFor(object view);

    void LockScreen();

    void RegisterWindowHandle();
  }
}
