/*
 * An immutable record of one keyboard input: its type, the key, and the WPF key event arguments it
 * came from.
 */
using System.Windows.Input;

namespace Evvovik.Quatato.Visualization
{
  public class KeyEvent : InputEvent
  {
    public KeyEvent(KeyEventType type, Key key, KeyEventArgs args)
    {
      Key = key;
      Type = type;
      EventArgs = args;
    }

    public KeyEventArgs EventArgs { get; private set; }
    public Key Key { get; private set; }
    public KeyEventType Type { get; private set; }
  }
}
