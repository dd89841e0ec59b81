namespace Evvovik.Quatato.Visualization
{
  /// <summary>
  /// Process-wide precedence maps, one for interactors and one for renderers.
  /// </summary>
  public class Priorities
  {
    public static PriorityMap Interactors { get; private set; }
    public static PriorityMap Renderers { get; private set; }
    
    static Priorities()
    {
      Interactors = new PriorityMap();
      Renderers = new PriorityMap();
    }
  }
}
