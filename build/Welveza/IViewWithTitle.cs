namespace WELVEZA
{
  /// <summary>
  /// The Title getter exposes a view's display title to whoever hosts that view.
  /// </summary>
  public interface IViewWithTitle
  {
    string Title { get; }
  }
}
