/*
 * Immutable size settings for a floating window: resizability, initial height and width, and
 * minimum and maximum bounds, each with a default.
 */
namespace Evvovik.Api.Common.V1.Shell
{
  public class DefaultFloatingWindowConfiguration
  {

    /// <summary>
    /// Values are stored as given with no range checks. The defaults give a window 600 high and 300
    /// wide, bounded by 200 to 2000 in height and 200 to 1400 in width.
    /// </summary>
    public DefaultFloatingWindowConfiguration(
      bool isWindowResizeable = true,
      int height = 600,
      int width = 300
      ,
      int floatingMinHeight = 200,
      int floatingMinWidth = 200,
      int floatingMaxHeight = 2000,
      int floatingMaxWidth = 1400)
    {
      this.IsWindowResizeable = isWindowResizeable;
      this.Height = height;
      this.Width = width;
      this.FloatingMinHeight = floatingMinHeight;
      this.FloatingMinWidth = floatingMinWidth;
      this.FloatingMaxHeight = floatingMaxHeight;
      this.FloatingMaxWidth = floatingMaxWidth;
    }

    public bool IsWindowResizeable { get; private set; }

    public int Height { get; private set; }

    public int Width { get; private set; }

    public int FloatingMinHeight { get; private set; }

    public int FloatingMinWidth { get; private set; }

    public int FloatingMaxHeight { get; private set; }

    public int FloatingMaxWidth { get; private set; }
  }
}
