/*
 * Button that keeps a left-button release marked unhandled after normal handling, so it still
 * bubbles up.
 */
using System.Windows.Input;

using Button = System.Windows.Controls.Button;

namespace VelnoLin.Presentation.Controls
{
  public class SplitButtonItem : Button
  {
    protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
    {
      base.OnMouseLeftButtonUp(e);
      e.Handled = false;
    }
  }
}
