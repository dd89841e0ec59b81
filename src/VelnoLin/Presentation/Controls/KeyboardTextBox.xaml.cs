using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Key = System.Windows.Input.Key;

namespace VelnoLin.Presentation.Controls
{
    /// <summary>
    /// Text box that pushes its bound text to the source on Return and reloads it on Escape.
    /// </summary>
    public class KeybordTextBox : TextBox
    {
        protected override void OnKeyUp(KeyEventArgs e)
        {
            // Does nothing when Text has no binding; Return pushes the typed text to the source,
            // Escape reloads the source value and drops the edit.
            BindingExpression bindingExpression = GetBindingExpression(TextProperty);

            if (bindingExpression != null)
            {
                if (e.Key == Key.Return)
                    bindingExpression.UpdateSource();
                if (e.Key == Key.Escape)
                    bindingExpression.UpdateTarget();
            }

            base.OnKeyUp(e);
        }
    }
}
