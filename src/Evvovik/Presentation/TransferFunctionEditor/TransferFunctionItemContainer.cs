using System.Windows.Controls;
using System.Windows.Media;

namespace Evvovik.Presentation.TransferFunctionEditor
{
    /// <summary>
    /// The container of one control point in a TransferFunctionControl: it keeps the point's relative position
    /// (0..1 across the control, 1 at the top) and colour, which the control places and draws the function from.
    /// </summary>
    public class TransferFunctionItemContainer : ContentControl
    {
        public double HorizontalRelativePosition { get; set; }

        public double VerticalRelativePosition { get; set; }

        public Color Color { get; set; }
    }
}
