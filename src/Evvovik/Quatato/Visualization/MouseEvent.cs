/*
 * An immutable record of one mouse input: its type, button, delta, integer position and the WPF
 * arguments it came from.
 */
using System.Windows;
using System.Windows.Input;

namespace Evvovik.Quatato.Visualization
{
  public class MouseEvent : InputEvent
  {
    public MouseEvent(MouseEventType type, MouseButtonType button, int x, int y, int delta, MouseEventArgs args)
    {
      Type = type;
      Button = button;
      Delta = delta;
      X = x;
      Y = y;
      EventArgs = args;
    }

    public MouseButtonType Button { get; private set; }
    public int Delta { get; private set; }
    public MouseEventArgs EventArgs { get; private set; }
    public MouseEventType Type { get; private set; }
    public int X { get; private set; }
    public int Y { get; private set; }

    /// <summary>
    /// Turns the integer position into a double-based Point, so X 12 and Y 40 give (12.0, 40.0).
    /// </summary>
    public Point ToPoint()
    {
      return new Point(X, Y);
    }

  }
}
